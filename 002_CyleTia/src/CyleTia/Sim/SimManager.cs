using UnityEngine;
using System;
using System.Xml.Serialization;
using System.Xml.Schema;
using Castle;
using Castle.Generics;
using Castle.Utilities;
using System.Collections.Generic;

namespace CyleTia.Sim
{
    public class SimManager : IDisposable
    {
        #region Static Members

        /// <summary>
        /// Widget registry so that we can hide a scene if its no lonber needed
        /// Dictionary<Sim, List<Widget>
        /// </summary>
        private static Dictionary<Sim, List<SimView>> SimWidgetRegistry = new Dictionary<Sim, List<SimView>>();
        #endregion

        #region Accessors

        /// <summary>
        /// Collection of Sims
        /// </summary>
        private static List<Sim> sims = null;

        /// <summary>
        /// Property to access private member
        /// </summary>
        public static List<Sim> Sims
        {
            get 
            {
                if (sims == null)
                {
                    // Lazily loads every Sim module from the current project on first access.
                    deserializeSims();
                    if (sims == null)
                    {
                        sims = new List<Sim>();
                    }
                }
                return sims; 
            }
        }
        #endregion

        #region constructor

        /// <summary>
        /// Null constructor
        /// </summary>
        public SimManager()
        {
        }

        #endregion

        #region Static methods

        /// <summary>
        /// Call CloseSims on all Sims
        /// </summary>
        public static void CloseAllSims()
        {
            // A project without a Sim module has no list (as in hideUnneededSim).
            if (SimManager.Sims != null)
            {
                for (int i = 0; i < SimManager.Sims.Count; i++)
                {
                    SimManager.Sims[i].CloseSimScenes();
                }
            }
        }

        /// <summary>
        /// Get a sim by its name
        /// </summary>
        /// <param name="name">Name of Sim</param>
        /// <param name="owner">Object performing the action (usually null on first call, must be met with subsequent calls)</param>
        /// <returns></returns>
        public static Sim getSimByName(string name, object owner)
        {
            Sim requested = null;

            //Look for Sim with Name == name
            for (int i = 0; i < Sims.Count; i++)
            {
                //If Sim is found with the same name and a free or matching owner, take it
                if (Sims[i].Name == name && Sims[i].owner == null)
                {
                    requested = Sims[i];
                }
                else if (Sims[i].Name == name && Sims[i].owner == owner)
                {
                    requested = Sims[i];
                }
            }

            //If we still dont have a sim but did find one with the name
            //Reserve it for this owner but update the Owner.
            if (requested != null)
            {
                // Claims the Sim for this owner. A later call with another owner no longer matches
                // it and loads a new copy instead.
                requested.owner = owner;
            }
            else
            {
                foreach (Module module in ProjectController.CurrentProject.Module)
                {
                    if (module.Name == name)
                    {
                        // If several modules share the name, the last one deserialised is used. A
                        // module that is not a Sim yields null, which is logged below.
                        requested = module.deserializeModel(cauSerializer.DeserializeMode.FromResources) as Sim;
                    }
                }

                if (requested != null)
                {
                    requested.owner = owner;
                    Sims.Add(requested);
                }
				else
				{
					Debug.LogError("SimManager.getSimByName cannot find name: " + name);
				}
			}

            return requested;
        }

        /// <summary>
        /// Remove a Sim
        /// </summary>
        /// <param name="name"></param>
        public static void removeSim(Sim toRemove)
        {
            Sims.Remove(toRemove);
        }

        /// <summary>
        /// Register a SimWidget
        /// </summary>
        /// <param name="widget"></param>
        public static void registerSimWidget(SimView simView)
        {
            //Ensure SimView has a Sim
            if (simView.Sim == null)
            {
                return;
            }
            else
            {
                //Get collection of Widgets for sim
                List<SimView> views = null;
                // Creates the list on first registration. Registering the same view twice adds it
                // twice, and one deregister removes only one copy.
                if (!SimWidgetRegistry.TryGetValue(simView.Sim, out views))
                {
                    views = new List<SimView>();
                    SimWidgetRegistry[simView.Sim] = views;
                }
                views.Add(simView);
            }
        }

        /// <summary>
        /// Deregister a simWidget
        /// </summary>
        /// <param name="widget"></param>
        public static void deregisterSimWidget(SimView simView)
        {
            //Ensure SimView has a Sim
            if (simView.Sim == null)
            {
                return;
            }
            else
            {
                //Get collection of Widgets for sim
                List<SimView> views = null;
                if (SimWidgetRegistry.TryGetValue(simView.Sim, out views))
                {
                    // Empty lists are kept in the registry, which is how hideUnneededSim and
                    // unloadUnrequiredSims tell "registered, now unused" apart from "never
                    // registered".
                    views.Remove(simView);
                }
            }
        }

		/// <summary>
		/// Hide unneeded Sim's automatically (things that have no Widgets with the Sim Reference)
		/// </summary>
		public static void hideUnneededSim()
		{
			//Ensure things are not null
			if (SimManager.Sims != null)
			{
				List<SimView> views = null;
				//Iterate through Sims
				for (int i = 0; i < SimManager.Sims.Count; i++)
				{
					//If Has No Widgets
					if (SimWidgetRegistry.TryGetValue(SimManager.Sims[i], out views))
					{
						if (views.Count == 0)
						{
							//Hide SimScene
							foreach (SimScene scene in SimManager.Sims[i].SimScenes)
							{
								if (scene.IsLoaded)
								{
									// Only loaded scenes are hidden. Hiding does not unload them.
									scene.Show = false;
								}
							}
						}
					}
				}
			}
		}

        /// <summary>
        /// Unload Sims (and subsequently scene) that are not required and deemed manualy unloadable or if not used automatically unloadable
        /// </summary>
        /// <param name="CurrentOpenObjects"></param>
        public static void unloadUnrequiredSims(List<ObjectPath> CurrentOpenObjects)
        {
            //Ensure things are not null
            if (SimManager.Sims != null)
            {
                string temp = string.Empty;
                //All the objects
                foreach (ObjectPath op in CurrentOpenObjects)
                {
                    temp += op.str + "\n";
                }

                List<SimView> widgets = null;
                //Iterate through Sims
                for (int i = 0; i < SimManager.Sims.Count; i++)
                {
                    //If IsOpen
                    if (SimManager.Sims[i].FirstSimScene.IsLoaded)
                    {
                        //Check if the scene is deemed manualy unloadable and not required
                        if (SimManager.Sims[i].UnloadMode == Sim.UnloadModeOptions.UnloadIfNotRequired_Manual)
                        {
                            //Assume not required
                            bool IsRequired = false;
                            //Iterate through currently opened objects
                            for (int j = 0; j < CurrentOpenObjects.Count && !IsRequired; j++)
                            {
                                //if one of current objects fits with sim requirements, Sim IS required
                                if (SimManager.Sims[i].Load_SimDependants.Find((ObjectPath path) => { return path.str == CurrentOpenObjects[j].str; }) != null)
                                {
                                    IsRequired = true;
                                }
                            }

                            //If no Objects Require Sim, Unload it
                            if (!IsRequired)
                            {
                                SimManager.Sims[i].CloseSimScenes();
                            }
                        }
                        //Check if the scene is deemed Automatically Unloadable and that no Widgets Exist.
                        else if (SimManager.Sims[i].UnloadMode == Sim.UnloadModeOptions.UnloadIfNotRequired_Automatic)
                        {
                            //Dont Unload if there are still views that need it
                            if (SimWidgetRegistry.TryGetValue(SimManager.Sims[i], out widgets))
                            {
                                if(widgets.Count == 0)
                                {
                                    SimManager.Sims[i].CloseSimScenes();
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Perform lookup of Sim that contains a SceneName that matches provided Scene
        /// </summary>
        /// <param name="scene">Scene to search for</param>
        /// <returns></returns>
        public static Sim getSimByScene(SimScene scene)
        {
            for (int i = 0; i < SimManager.Sims.Count; i++)
            {
                // Matches by SceneName, so the first Sim holding a scene of that name is returned
                // even if the instances differ.
                if( SimManager.Sims[i].SimScenes.Exists( (SimScene y) => 
                {
                    //May be directly valid because of reference memory 
                    return y.SceneName == scene.SceneName;
                } ) )
                {
                    return SimManager.Sims[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Deserialize a Sim by Module
        /// </summary>
        /// <param name="simModule"></param>
        /// <returns></returns>
        public static Sim deserializeSimByModule(Module simModule)
        {
            //Ensure collection exists
            if (SimManager.sims == null)
            {
                SimManager.sims = new List<Sim>();
            }

            Sim sim = cauSerializer.deserializeFromResources<Sim>(simModule.PathToModelXML);
            if (sim == null)
            {
                Debug.Log("Sim is null in DeserializeSimByModule");
            }
            else
            {
                // Deserialised Sims start initialised and unowned, ready for getSimByName to
                // claim. A null result is logged and not added.
                sim.init();
                sim.owner = null;
                SimManager.sims.Add(sim);
            }

            return sim;
        }

        /// <summary>
        /// Deserialize All Sim Inside of project
        /// </summary>
        public static void deserializeSims()
        {
            //Look for Sims in projects
            foreach (Module module in ProjectController.CurrentProject.Module)
            {
                // Only modules of type SimModule are loaded. Sims is called only when sims is
                // null, and deserializeSimByModule creates the list first.
                if (module.Type == Module.ModuleType.SimModule)
                {
                    deserializeSimByModule(module);
                }
            }
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Interface method implementations
        /// </summary>
        public void Dispose()
        {
        }
        #endregion
    }
}
