using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Xml.Schema;
using Castle;
using Castle.Generics;
using Castle.Utilities;
using Castle.Serialization;

namespace CyleTia.Sim
{
    [XmlType("CyleTia.Sim.Sim")]
    public class Sim : ModuleModel, iModuleModelWithPages
    {
        #region Enums

        /// <summary>
        /// Options when unloading a Sim
        /// </summary>
        public enum UnloadModeOptions
        { 
            NeverUnload,
            UnloadIfNotRequired_Manual,
            UnloadIfNotRequired_Automatic
        }

        /// <summary>
        /// Options when loading a Scene
        /// </summary>
        public enum LoadModeOptions
        { 
            LoadOnAppStart, 
            LoadOnDemand
        }

        #endregion

        #region Members

        /// <summary>
        /// Preload all simstates from xml
        /// </summary>
        public bool PreloadSimState = false;

        /// <summary>
        /// Collection of Scenes that this Sim Module Utilizes
        /// </summary>
        [XmlArray("SimScenes")]
        [XmlArrayItem("SimScene")]
        public List<SimScene> SimScenes;

        /// <summary>
        /// When to load this Sim
        /// </summary>
        public LoadModeOptions LoadMode;

        /// <summary>
        /// When to Unload this Sim
        /// </summary>
        public UnloadModeOptions UnloadMode;

        /// <summary>
        /// List of objectPath's that will require this Sim
        /// </summary>
        [Castle.Serialization.Attribute("EditorHelpText", "Right click on [Sim->Edit Load Options] to edit requirement.", null)]
        public List<ObjectPath> Load_SimDependants = new List<ObjectPath>();
        
        /// <summary>
        /// SimUXs to be checked for this Sim
        /// </summary>
        [XmlArray("SimUXs")]
        [XmlArrayItem("SimUX")]
        public List<SimUX> SimUXs = new List<SimUX>();

        /// <summary>
        /// Since SimUX Object is not Unique, save UID of Current Open SimUX
        /// </summary>
        [Castle.Serialization.Attribute("EditorHide", "", null)]
        public string CurrentSimID = String.Empty;

        /// <summary>
        /// Since SimStructure is not Unique, save UID of Current Open SimStructure
        /// </summary>
        [Castle.Serialization.Attribute("EditorHide", "", null)]
        public string CurrentSimUX = String.Empty;

        /// <summary>
        /// Owner of this Sim Reference
        /// </summary>
        [XmlIgnore]
        public object owner = null;
        #endregion

        #region Constructor

        /// <summary>
        /// Null constructor
        /// </summary>
        public Sim()
        { 
        }

        #endregion

        #region  Public Methods

        /// <summary>
        /// If Sim has not been initialized, deserialize
        /// </summary>
        public override bool init()
        {
            // A false result from base.init() is taken to mean initialisation happened now.
            // Preloading runs only in that case, and the same false is returned.
            if (!base.init())
            {
                if (PreloadSimState)
                {
                    // Assumes SimScenes and each scene's SimStates are non-null when preloading is
                    // enabled.
                    for(int i = 0; i < SimScenes.Count; i++)
                    {
                        SimScene scene = SimScenes[i];
                        for(int j = 0; j < scene.SimStates.Count; j++)
                        {
                            SimState currentState = scene.SimStates[j];
                            currentState.preload();
                        }
                    }
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Close all Scenes for this Sim
        /// </summary>
        public void CloseSimScenes()
        {
            for (int i = 0; i < SimScenes.Count; i++)
            {
                SimScenes[i].CloseSim();
            }
        }

        #endregion

        #region Accessors

        /// <summary>
        /// Helper method to get first sims scene (cannot be null)
        /// </summary>
        [XmlIgnore]
        public SimScene FirstSimScene
        {
            get 
            {
                //Ensure collection Exists
                if (this.SimScenes != null && this.SimScenes.Count > 0)
                {
                    return this.SimScenes[0];
                }
                return null;
            }
        }

        /// <summary>
        /// Interface implementations
        /// </summary>
        [XmlIgnore]
        override public IList<ContainerModel> Containers
        {
            get
            {
                // This module type exposes no containers and returns null rather than an empty
                // list.
                return null;
            }
        }


        /// <summary>
        /// Return list of all pages contained within this obj (including paths and alternative choices)
        /// </summary>
        [XmlIgnore]
        public IList<iPage> iPagesAll
        {
            get
            {
                return iPages;
            }
        }

        /// <summary>
        /// Return list of main pages contained within this obj (excuding paths and alternative choices)
        /// </summary>
        [XmlIgnore]
        public IList<iPage> iPages
        {
            get
            {
                if (SimUXs != null)
                {
                    // Returns a fresh list on every call, so adding to it does not change SimUXs.
                    return SimUXs.Cast<iPage>().ToList();
                }
                else
                {
                    return new List<iPage>();
                }
            }
        }
        #endregion

	#region Loading

        /// <summary>
        /// Get a simStructure by UID
        /// </summary>
        /// <param name="uid"></param>
        /// <param name="simStructure"></param>
        /// <returns></returns>
        public bool tryGetSimUXByUID(string uid, out SimUX simUx)
        {
            // Initialises the module first so SimUXs is available. Any exception during the
            // search, such as a null SimUXs, is swallowed and reported as not found.
            this.init();
            simUx = null;
            try
            {
                foreach (SimUX current in this.SimUXs)
                {
                    if (current.UID == uid)
                    {
                        simUx = current;
                        return true;
                    }
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        #endregion
    }
}
