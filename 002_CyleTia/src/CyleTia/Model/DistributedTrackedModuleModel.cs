using System.Collections.Generic;
using Castle.Generics;
using System.Xml.Serialization;

namespace CyleTia
{
	/// <summary>
	/// A tracked module whose pages live in files of their own (PageFileInfo): each page read
	/// from its file is announced through RegisterPage.
	/// </summary>
	public class DistributedTrackedModuleModel : TrackedModuleModel
	{
		public DistributedTrackedModuleModel()
		{
		}

		/// <summary>
		/// The page files of the module; each reads its page on first use.
		/// </summary>
		[XmlArray("AllPageFiles")]
		[XmlArrayItem("PageFileInfo", typeof(PageFileInfo))]
		public List<PageFileInfo> AllPageFiles = new List<PageFileInfo>();

		private bool filesLinked = false;

		/// <summary>
		/// Links every page file to this module, to the page pool its page joins, and to the
		/// module's folder, before the tracked setup resolves page references.
		/// </summary>
		public override bool init()
		{
			if (!filesLinked)
			{
				filesLinked = true;
				for (int i = 0; i < AllPageFiles.Count; i++)
				{
					AllPageFiles[i].Module = this;
					AllPageFiles[i].Container = AllPages;
					if (PathToModuleResources != string.Empty)
					{
						AllPageFiles[i].DirectoryPath = PathToModuleResources;
					}
				}
			}
			return base.init();
		}

		private ObservableEvent<iPage> registerPage = new ObservableEvent<iPage>();
		[XmlIgnore]
		public ObservableEvent<iPage> RegisterPage
		{
			get { return registerPage; }
			set { registerPage = value; }
		}
	}
}
