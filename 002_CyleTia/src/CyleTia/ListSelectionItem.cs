namespace CyleTia
{
	/// <summary>
	/// One entry of a ListSelectionModel: Name is the button text, UID what the choice stands for.
	/// </summary>
	public class ListSelectionItem
	{
		public string Name;
		public string UID;
		public string Description;

		public ListSelectionItem(string name, string uid, string description)
		{
			this.Name = name;
			this.UID = uid;
			this.Description = description;
		}
	}

	/// <summary>
	/// A ListSelectionItem carrying the object it was made from.
	/// </summary>
	public class ListSelectionItem<T> : ListSelectionItem
	{
		public T Value;

		public ListSelectionItem(string name, string uid, string description, T value) : base(name, uid, description)
		{
			this.Value = value;
		}
	}
}
