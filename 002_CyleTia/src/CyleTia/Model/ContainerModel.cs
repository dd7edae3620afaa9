using System.Collections.Generic;
using System.Xml.Serialization;
using Castle.Serialization;

namespace CyleTia
{
	/// <summary>
	/// A container of units in a module (a section, a chapter, the page pool of a tracked module).
	/// </summary>
	[XmlType("CyleTia.ContainerModel")]
	public class ContainerModel : iSerializable, iContainer, iLayoutContainer
	{
		public ContainerModel()
		{
		}

		private string uid = System.Guid.NewGuid().ToString();
		[XmlAttribute]
		public string UID
		{
			get { return uid; }
			set { uid = value; }
		}

		private string name = string.Empty;
		[XmlAttribute]
		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		/// <summary>
		/// Another name for Name.
		/// </summary>
		[XmlIgnore]
		public string title
		{
			get { return Name; }
		}

		private AccessLevelRight accessLevel = AccessLevelRight.VISIBLE;
		public AccessLevelRight AccessLevel
		{
			get { return accessLevel; }
			set { accessLevel = value; }
		}

		private string tocColor = string.Empty;
		[XmlAttribute]
		public string TOC_Color
		{
			get { return tocColor; }
			set { tocColor = value; }
		}

		private string entryColor = string.Empty;
		[XmlAttribute]
		public string Entry_Color
		{
			get { return entryColor; }
			set { entryColor = value; }
		}

		private ModuleModel module;
		[XmlIgnore]
		public ModuleModel Module
		{
			get { return module; }
			set { module = value; }
		}

		private List<iUnitModel> units = new List<iUnitModel>();

		/// <summary>
		/// The units added with add; subclasses give their own typed lists instead.
		/// </summary>
		[XmlIgnore]
		public virtual IList<iUnitModel> Units
		{
			get { return units.AsReadOnly(); }
		}

		public void clear()
		{
			units.Clear();
		}

		/// <summary>
		/// Adds a unit and makes this its container.
		/// </summary>
		public void add(iUnitModel unit)
		{
			units.Add(unit);
			if (unit is UnitModel)
			{
				((UnitModel)unit).Container = this;
			}
		}
	}
}
