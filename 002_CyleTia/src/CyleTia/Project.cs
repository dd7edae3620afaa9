using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Serialization;
using Castle;
using Castle.Serialization;
using Castle.Utilities;
using CyleTia.Configuration;
using UnityEngine;


namespace CyleTia
{
    public class Project : iSerializable
    {
		public Project()
		{
            Castle.dtManager.loadSourceFromResource("Assets/BookEditor/Resources/Configs/Data/defaultBookEditor.xml");
        }

		public Project(string projectPath)
		{
            Castle.dtManager.loadSourceFromResource("BookEditor/Resources/Configs/Data/defaultBookEditor.xml");

            DirectoryConfig = new DirectoryConfiguration(projectPath);
            // Setting PathToProject also derives PathToXML as
            // <project>/Resources/ProjectSettings/project.xml, so this one assignment fills both
            // paths.
            this.PathToProject = projectPath;
		}

        public Project(Project copyThis)
        {

            Castle.dtManager.loadSourceFromResource("BookEditor/Resources/Configs/Data/defaultBookEditor.xml");

            // DirectoryConfig is rebuilt from the source path rather than shared with the copied
            // project.
            DirectoryConfig = new DirectoryConfiguration(copyThis.PathToProject);
            this.PathToProject = copyThis.PathToProject;
            this.PathToXML = copyThis.PathToXML;
            // The module, track group and compatibility lists are new lists holding the same
            // element objects, so editing an element is seen by both projects, while adding or
            // removing is not.
            this.Module = new List<Module>(copyThis.Module);
            this.TrackGroups = new List<TrackGroup>(copyThis.TrackGroups);
            this.sable_game_name = copyThis.sable_game_name;
            this.app_key = copyThis.app_key;
            this.version = copyThis.version;
            this.login_applicationName = copyThis.login_applicationName;
            this.login_description = copyThis.login_description;
            this.menubar_caserole = copyThis.menubar_caserole;
            // Array Clone is shallow: the copy gets its own arrays, but the ProjectConfiguration
            // objects in them are shared with the source project.
            this.Configs = copyThis.Configs.Clone() as ProjectConfiguration[];
            this.TableWidget_ColorSchemes = copyThis.TableWidget_ColorSchemes.Clone() as string[];
            this.TableWidget_CellStyles = copyThis.TableWidget_CellStyles.Clone() as string[];
            this.TableWidget_ColumnHeaderStyle = copyThis.TableWidget_ColumnHeaderStyle.Clone() as string[];
            this.TableWidget_RowHeaderStyle = copyThis.TableWidget_RowHeaderStyle.Clone() as string[];
            this.CompatibilityList = new List<Project.CompatibilityControl>(copyThis.CompatibilityList);
            this.PlatformAssetBundles = new List<PlatformAssetBundle>(copyThis.PlatformAssetBundles);
        }

        /// <summary>
        /// Return current UIPlatform System (RuntimePlatform).  Currently Satisfies most UIPlatform support.
        /// Valid:
        ///	IPhonePlayer // iPhone
        ///	Android // Android
        ///	MetroPlayerX86, // Windows 8 Store, Windows RT
        ///	MetroPlayerX64,
        ///	MetroPlayerARM,
        ///	WP8Player, // Windows Phone 8
        ///	BB10Player, // BlackBerry 10
        /// </summary>
        public static RuntimePlatform RuntimePlatform { get { return Application.platform; } }

		/// <summary>
		/// Sets each module's Project back-reference to this project. Returns false while not yet
		/// initialized and true afterwards; the flag is never set here, so every call re-links the
		/// modules and returns false.
		/// </summary>
		public virtual bool init()
		{
            if (!initialized)
            {
                for (int i = 0; i < Module.Count; ++i)
                {
                    Module[i].Project = this;
                }

                return false;
            }

            return true;
		}


        [XmlIgnoreAttribute]
        public string PathToProject
        {
            get
            {
                return pathToProject;
            }

            // Setting this also overwrites PathToXML, so when both are assigned, PathToXML must
            // come second or its value is lost.
            set
            {
                Debug.LogWarning("Set Path to project: " + value);
                pathToProject = value;
                pathToXML = UnityPaths.Join(PathToProject, "Resources", "ProjectSettings", "project.xml");
            }
        }

        [XmlIgnoreAttribute]
        public string PathToXML
        {
            get
            {
                return pathToXML;
            }

            set
            {
                pathToXML = value;
                // Inverse of the PathToProject setter: it climbs three directories from the file,
                // so for a/Resources/ProjectSettings/project.xml the project path becomes a. An
                // XML path with fewer levels gives a shorter or null result.
                pathToProject = Path.GetDirectoryName(Path.GetDirectoryName(Path.GetDirectoryName(pathToXML)));
            }
        }

        /// <summary>
        /// The first CaseModule gives the project its name; if there is none, the first module is
        /// used, and an empty module list gives null.
        /// </summary>
        public string GetProjectName()
        {
            foreach (Module module in Module)
            {
                if (module.Type == CyleTia.Module.ModuleType.CaseModule)
                {
                    return module.Name;
                }
            }

            if (Module.Count > 0)
            {
                return Module[0].Name;
            }

            return null;
        }

        /// <summary>
        /// Name match is exact and case-sensitive, and the first match wins when names repeat.
        /// Returns null if nothing matches.
        /// </summary>
        public Module getModuleByName(string name)
        {
            for (int i = 0; i < Module.Count; ++i)
            {
                if (Module[i].Name == name)
                {
                    return Module[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the first module of the given type, or null if none has it.
        /// </summary>
        public Module getModuleByType(Module.ModuleType type)
        {
            for (int i = 0; i < Module.Count; ++i)
            {
                if (Module[i].Type == type)
                {
                    return Module[i];
                }
            }

            return null;
        }

        /// <summary>
        /// The same internal list is cleared and refilled on every call, so a list returned earlier
        /// changes after the next call. Keep a copy if it must stay stable.
        /// </summary>
        public List<Track> GetTracks()
        {
            tracks.Clear();

            for (int i = 0; i < Module.Count; ++i)
            {
                if (Module[i].ModuleModel is iTrackable)
                {
                    tracks.AddRange((Module[i].ModuleModel as iTrackable).Tracks);
                }
            }

            return tracks;
        }

        #region Configuration Interface
        /// <summary>
        /// Provides access to a copy of the Configs as a list.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public IList<ProjectConfiguration> ConfigList
        {
            get
            {
                return new List<ProjectConfiguration>(Configs);
            }
        }

        /// <summary>
        /// Will find and return the first config of type T. Default non-platform specific configuration type is expected 
        /// unless otherwise specified. UIPlatform-specific configurations can be chosen using getConfig(Application UIPlatform) instead.
        /// <see cref="getConfig(RuntimePlatform)"/>
        /// </summary>
        /// <typeparam name="T"> The data type of the ProjectConfiguration to search for. </typeparam>
        /// <returns> The first config found of type T. </returns>
        public T getConfig<T>() where T : ProjectConfiguration
        {
            // Configs is copied into a list only so List.Find can be used. The result is null when
            // no config of type T exists.
            List<ProjectConfiguration> configs = new List<ProjectConfiguration>(Configs);

            T found = (T)configs.Find(delegate(ProjectConfiguration config)
            {
                return config is T;
            });

            return found;
        }

        /// <summary>
        /// Will find and return the first config of type T and the UIPlatform. The UIPlatform refers to RuntimePlatform. 
        /// If no configuration of type T for the platform is found, the first non-platform dependent configuration of type T is used, else a new instance of T will be returned.
        /// Be careful with this use case. This should only really be used when first initializing the T project configuration to attach as a child project.
        /// To access the currently set configuration, use getConfig() instead.
        /// <see cref="getConfig()"/>
        /// </summary>
        /// <typeparam name="T"> The data type of the ProjectConfiguration to search for. </typeparam>
        /// <param name="platform"> The UIPlatform key in which to search for in ProjectConfigurations. </param>
        /// <returns>The first config found of type T and Application UIPlatform. Returns a new T if no matches are found.</returns>
        public T getConfig<T>(UnityEngine.RuntimePlatform platform) where T : ProjectConfiguration, new()
        {
            List<ProjectConfiguration> configs = new List<ProjectConfiguration>(Configs);

            List<T> foundConfigs = (from config in configs
                                   where config is T
                                   select (T)config).ToList<T>();

            // Order of fallback: a config naming this platform, then one with an empty Platforms
            // array (platform-independent), then a new T. The new T is not appended to Configs.
            T foundConfig = foundConfigs.Find(delegate(T x) { return x.Platforms.Contains(platform); });

            if (foundConfig == null)
            {
                foundConfig = foundConfigs.Find(delegate(T x) { return x.Platforms.Length == 0; });
            }

            if (foundConfig == null)
            {
                foundConfig = new T();
            }

            return foundConfig;
        }

        /// <summary>
        /// Will find all configs of data type T and return a collection of all the found configs. Useful when expecting an array of configurations (i.e. GuideViewConfiguration).
        /// </summary>
        /// <typeparam name="T"> The data type of the ProjectConfiguration to search for. </typeparam>
        /// <returns> All configs found of type T. </returns>
        public List<T> getConfigs<T>() where T : ProjectConfiguration
        {
            List<ProjectConfiguration> configs = new List<ProjectConfiguration>(Configs);

            List<T> ts = (from config in configs
                          where config is T
                          select (T)config).ToList<T>();

            return ts;
        }

        /// <summary>
        /// Will append a new project configuration to the end of the Configs list.
        /// </summary>
        /// <param name="config"> The new project configuration to append. </param>
        public void appendConfig(ProjectConfiguration config)
        {
            // Arrays cannot grow, so a one-longer array is built and swapped in. The new entry
            // takes index old Length, for example index 2 of 3 with the default two configs.
            ProjectConfiguration[] newConfigs = new ProjectConfiguration[Configs.Length + 1];
            Configs.CopyTo(newConfigs, 0);

            newConfigs[Configs.Length] = config;

            Configs = newConfigs;
        }
        #endregion

        #region PlatformAssetBundle Related
        /// <summary>
        /// The PlatformAssetBundle repository is null if no entries were declared. When an entry is declared, the platform defaults to Android.
        /// It will also pull PlatformAssetBundle associated to the current platform.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public PlatformAssetBundle CurrentPlatformAssetBundle
        {
            get
            {
                // The lookup is cached. Once searched is true, a null result stays cached, so
                // bundles added to PlatformAssetBundles afterwards are not picked up.
                if (_currentPlatformAssetBundle == null && searched == false)
                {
                    _currentPlatformAssetBundle = this.PlatformAssetBundles.Find(delegate(PlatformAssetBundle x) { return x.platform == RuntimePlatform; });
                    searched = true;
                }

                return _currentPlatformAssetBundle;
            }
        }

        /// <summary>
        /// Returns true will return true iff current Platform's PlatformAssetBundle is not null (and has at least 1 entry).
        /// </summary>
        public bool HasPlatformAssetBundle
        {
            get
            {
                // Shares the same cache and flag as CurrentPlatformAssetBundle, so whichever runs
                // first does the single search. The result depends only on a bundle existing for
                // the platform, not on how many entries it has.
                if (_currentPlatformAssetBundle == null && searched == false)
                {
                    _currentPlatformAssetBundle = this.PlatformAssetBundles.Find(delegate(PlatformAssetBundle x) { return x.platform == RuntimePlatform; });;
                    searched = true;
                }

                return _currentPlatformAssetBundle != null;
            }
        }
        #endregion

        public DirectoryConfiguration DirectoryConfig;

        public List<TrackGroup> TrackGroups = new List<TrackGroup>();
        public List<Module> Module = new List<Module>();

        private List<Track> tracks = new List<Track>();


        public string sable_game_name = String.Empty;
        public string app_key = String.Empty;
        public string version = String.Empty;

        public string login_applicationName = String.Empty;
        public string login_description = String.Empty;

        public string menubar_caserole = String.Empty;




		/// <summary>
		/// initialized is never set to true in this class.
		/// </summary>
		private bool initialized = false;
        private string pathToProject = null;
        private string pathToXML = null;





        /// <summary>
        /// Simple container class for Compatibility List Entries
        /// </summary>
        public class CompatibilityControl
        {
            public CompatibilityControl() { }
            public string Version;
            public List<string> CompatibleWith = new List<string>();
        }
        public List<CompatibilityControl> CompatibilityList = new List<CompatibilityControl>();

        /// <summary>
        /// Default set of configs: one platform-independent GuideViewConfiguration with four layout
        /// paths, plus a CaseViewConfiguration. An XML load that includes Configs replaces this
        /// set.
        /// </summary>
        public ProjectConfiguration[] Configs = new ProjectConfiguration[]{
            new GuideViewConfiguration("BookEditor_SharedAssets/Resources/Layouts/GuideView/Default/SimpleGuideView.xml", 
                                       "BookEditor_SharedAssets/Resources/Layouts/GuideView/Default/SimpleGuideView_16x9.xml", 
                                       "BookEditor_SharedAssets/Resources/Layouts/GuideView/Default/SimpleGuideView_11x10.xml",
									   "BookEditor_SharedAssets/Resources/Layouts/GuideView/CaseStudy_NEW/SimpleGuideViewFullScreen.xml"),
            new CaseViewConfiguration(),
        };

        public string[] TableWidget_ColorSchemes = new string[] { "BookEditor/Resources/Configs/ColorScheme.xml" };
        public string[] TableWidget_CellStyles = new string[] { "Resources/StandardLayouts/Tabels/TiledCell.xml" };
        public string[] TableWidget_ColumnHeaderStyle = new string[] { "Resources/StandardLayouts/Tabels/TiledCellColumnHeader.xml" };
        public string[] TableWidget_RowHeaderStyle = new string[] { "Resources/StandardLayouts/Tabels/TiledCellRowHeader.xml" };


        private bool searched = false;
        private PlatformAssetBundle _currentPlatformAssetBundle;
        public List<PlatformAssetBundle> PlatformAssetBundles = new List<PlatformAssetBundle>();
        public class PlatformAssetBundle
        {
            public PlatformAssetBundle() { }
            /// <summary>
            /// A new bundle is tagged Android until the platform is set explicitly.
            /// </summary>
            public RuntimePlatform platform = RuntimePlatform.Android;
            public List<KeyValuePair<string, string>> ModuleAssetBundlePaths = new List<KeyValuePair<string, string>>();

            /// <summary>
            /// Will return true iff the module has an entry in ModuleAssetBundlePaths.
            /// the key of ModuleAssetBundlePaths is the module name.
            /// </summary>
            /// <param name="name"> the name of the module to search for. </param>
            /// <returns> true if found, false otherwise </returns>
            public bool ModuleHasAssetBundle(string name)
            {
                // Linear search by key; a duplicate module name counts as a single match.
                for (int i = 0; i < ModuleAssetBundlePaths.Count; ++i)
                {
                    if (ModuleAssetBundlePaths[i].Key == name)
                    {
                        return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// [XML SET DISABLED]
            /// Generates/Updates a master list of all paths provided as an array.
            /// </summary>
            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public List<string> AllPaths
            {
                get
                {
                    // Built fresh on each read from the pair values, in entry order and with
                    // duplicates kept. Changing the returned list has no effect on the bundle.
                    List<string> temps = new List<string>();

                    for (int i = 0; i < ModuleAssetBundlePaths.Count; ++i)
                    {
                        temps.Add(ModuleAssetBundlePaths[i].Value);
                    }

                    return temps;
                }
            }
        }

    }
}
