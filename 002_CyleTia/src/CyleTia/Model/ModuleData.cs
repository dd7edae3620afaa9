using System.Xml.Serialization;
using Castle.Serialization;

namespace CyleTia
{
	/// <summary>
	/// Saved data that belongs to a module rather than to a page (answers, revisions), found by
	/// "data://UID" or "data://Name" paths.
	/// </summary>
	[XmlType("CyleTia.ModuleData")]
	public class ModuleData : iSerializable
	{
		public ModuleData()
		{
		}

		public ModuleData(string name)
		{
			this.name = name;
		}

		protected string uid = System.Guid.NewGuid().ToString();
		[XmlAttribute]
		public string UID
		{
			get { return uid; }
			set { uid = value; }
		}

		protected string name = string.Empty;
		[XmlAttribute]
		public string Name
		{
			get { return name; }
			set { name = value; }
		}
	}
}
