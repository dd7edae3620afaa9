namespace Castle
{
	/// <summary>
	/// Base of every object a dtManager keeps by UID: fonts, font aliases and texts.
	/// </summary>
	public abstract class dtManagedObject
	{
		protected dtManager manager;
		protected string uid;

		protected dtManagedObject(dtManager manager, string uid)
		{
			this.manager = manager;
			this.uid = uid;
		}

		public virtual string UID
		{
			get { return uid; }
			set { uid = value; }
		}

		public virtual dtManager Manager
		{
			get { return manager; }
		}

		public string getUID()
		{
			return UID;
		}

		public void setUID(string newUID)
		{
			UID = newUID;
		}
	}
}
