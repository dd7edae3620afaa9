using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Castle.Serialization;

namespace CyleTia
{
	/// <summary>
	/// The model of one module (a case, guide, glossary, periodic table, sim or book): containers
	/// of units (pages), the module's saved data, and the project it was loaded into.
	/// </summary>
	public abstract class ModuleModel : iSerializableDated, iModuleModel, IDisposable
	{
		private string uid = Guid.NewGuid().ToString();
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
		/// Set when the module is saved; read back to tell how old a saved attempt is.
		/// </summary>
		public string LastSerializationDateTime
		{
			get { return lastSerializationDateTime; }
			set { lastSerializationDateTime = value; }
		}
		private string lastSerializationDateTime = string.Empty;

		/// <summary>
		/// Answers and other saved data of the module, found by data:// paths.
		/// </summary>
		[XmlArray("Data")]
		public List<ModuleData> Data = new List<ModuleData>();

		[XmlIgnore]
		public Project Project
		{
			get { return project; }
			set { project = value; }
		}
		private Project project;

		/// <summary>
		/// The folder the module's files were read from.
		/// </summary>
		[XmlIgnore]
		public string PathToModuleResources
		{
			get { return pathToModuleResources; }
			set { pathToModuleResources = value; }
		}
		private string pathToModuleResources = string.Empty;

		private List<ContainerModel> containers = new List<ContainerModel>();

		/// <summary>
		/// The containers added with add; subclasses give their own typed lists instead.
		/// </summary>
		[XmlIgnore]
		public virtual IList<ContainerModel> Containers
		{
			get { return containers.AsReadOnly(); }
		}

		/// <summary>
		/// Every unit of every container, in container order; a new list on each read.
		/// </summary>
		[XmlIgnore]
		public IList<iUnitModel> Units
		{
			get
			{
				List<iUnitModel> units = new List<iUnitModel>();
				IList<ContainerModel> all = Containers;
				for (int i = 0; i < all.Count; i++)
				{
					if (all[i] != null)
					{
						units.AddRange(all[i].Units);
					}
				}
				return units;
			}
		}

		private bool initialized = false;

		/// <summary>
		/// The first call links every container and unit to this module (and each unit to its
		/// container; a module with no container list, as a Sim, has none), initializes the units and returns false; later calls do nothing and return
		/// true. Subclasses do their own setup when the base returns false.
		/// </summary>
		public virtual bool init()
		{
			if (initialized)
			{
				return true;
			}
			initialized = true;

			List<ContainerModel> seen = new List<ContainerModel>();
			IList<ContainerModel> all = Containers ?? new List<ContainerModel>();
			for (int i = 0; i < all.Count; i++)
			{
				ContainerModel container = all[i];
				if (container == null || seen.Contains(container))
				{
					continue;
				}
				seen.Add(container);
				container.Module = this;

				IList<iUnitModel> units = container.Units;
				for (int j = 0; j < units.Count; j++)
				{
					units[j].Module = this;
					UnitModel unit = units[j] as UnitModel;
					if (unit != null)
					{
						unit.Container = container;
						if (!unit.isInitialized)
						{
							unit.init();
						}
					}
				}
			}

			return false;
		}

		public void clear()
		{
			containers.Clear();
		}

		public void add(ContainerModel container)
		{
			container.Module = this;
			containers.Add(container);
		}

		/// <summary>
		/// The first unit with this UID, searched over Units.
		/// </summary>
		public bool tryGetUnit(string uid, out iUnitModel unit)
		{
			IList<iUnitModel> units = Units;
			for (int i = 0; i < units.Count; i++)
			{
				if (units[i] != null && units[i].UID == uid)
				{
					unit = units[i];
					return true;
				}
			}
			unit = null;
			return false;
		}

		public ModuleData getModuleDataByUID(string uid)
		{
			return Data.Find(d => d.UID == uid);
		}

		public ModuleData getModuleDataByName(string name)
		{
			return Data.Find(d => d.Name == name);
		}

		/// <summary>
		/// Disposes every unit (its layout and widgets).
		/// </summary>
		public virtual void Dispose()
		{
			IList<iUnitModel> units = Units;
			for (int i = 0; i < units.Count; i++)
			{
				IDisposable disposable = units[i];
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
		}
	}
}
