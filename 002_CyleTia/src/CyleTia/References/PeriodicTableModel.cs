using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace CyleTia.References
{
	/// <summary>
	/// The periodic table module: sections of element entries. Like the glossary, the entries of
	/// the first section are its pages.
	/// </summary>
	[XmlType("CyleTia.References.PeriodicTableModel")]
	public class PeriodicTableModel : ModuleModel, iReference
	{
		public PeriodicTableModel()
		{
		}

		private List<PeriodicSection> sections = new List<PeriodicSection>();

		[XmlArray("Sections")]
		[XmlArrayItem("Section", typeof(PeriodicSection))]
		public List<PeriodicSection> Sections
		{
			get { return sections; }
			set
			{
				sections = value;
				clear();
				foreach (PeriodicSection section in sections)
				{
					add(section);
				}
			}
		}

		[XmlIgnore]
		public override IList<ContainerModel> Containers
		{
			get { return sections.Cast<ContainerModel>().ToList().AsReadOnly(); }
		}

		[XmlIgnore]
		public IList<iPage> iEntries
		{
			get
			{
				if (sections.Count > 0)
				{
					return sections[0].Entries.Cast<iPage>().ToList();
				}
				return new List<iPage>();
			}
		}

		[XmlIgnore]
		public IList<iPage> iPages
		{
			get { return iEntries; }
		}

		[XmlIgnore]
		public IList<iPage> iPagesAll
		{
			get { return iEntries; }
		}
	}

	/// <summary>
	/// A section of the periodic table.
	/// </summary>
	[XmlType("CyleTia.References.PeriodicSection")]
	public class PeriodicSection : ContainerModel
	{
		public PeriodicSection()
		{
		}

		private List<PeriodicEntry> entries = new List<PeriodicEntry>();

		[XmlArray("Entries")]
		[XmlArrayItem("Entry", typeof(PeriodicEntry))]
		public List<PeriodicEntry> Entries
		{
			get { return entries; }
			set
			{
				entries = value;
				clear();
				foreach (PeriodicEntry entry in entries)
				{
					add(entry);
				}
			}
		}

		[XmlIgnore]
		public override IList<iUnitModel> Units
		{
			get { return entries.Cast<iUnitModel>().ToList().AsReadOnly(); }
		}
	}

	/// <summary>
	/// One element of the periodic table: a reference entry page, opened by
	/// "periodicTable://ReferenceID".
	/// </summary>
	[XmlType("CyleTia.References.PeriodicEntry")]
	public class PeriodicEntry : Entry
	{
		public PeriodicEntry()
		{
		}
	}
}
