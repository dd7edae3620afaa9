/*
 * Holds the settings of one simulation state (camera locator, frame range, playback flags) and
 * lazily loads the saved hierarchy, component and transform data that PathToGameObjectStateFile
 * points to. The three Top* getters read from resources on first access and cache the result in
 * private fields, and preload forces all three loads up front. Generate builds a new hierarchy
 * snapshot from a live GameObject, while Regenerate merges the live hierarchy into the existing
 * snapshot. Both SimScene overloads open the scene's sim, rebuild, call Save and then close the
 * sim again. Save writes the cached snapshot in the stream format under the module's resource
 * path.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml.Serialization;
using Castle.Utilities;
using Castle;
using Castle.Serialization;
using CyleTia.Sim;

namespace CyleTia.Sim
{
    [XmlType("CyleTia.Sim.SimState")]
    public class SimState : iSerializable, iGloballyUniqueID
    {
        [XmlAttribute("Name")]
        public string Name = "State";
        public bool smoothCam = false;
        public float smoothCamSpeed = 1f;
        public bool TransformWithCurrentCameraLocator;
        public int StartFrame;
        public int EndFrame;
        public float AnimationSpeed = 1f;  
        public bool Loop = false;
        public bool PlayOnStart = false;
        public bool loadFirstFrame = true;
        public string CurrentCameraLocator = string.Empty;
        public string PathToGameObjectStateFile = string.Empty;
        public string StateAnimation = string.Empty;
        private GameObjectState topGameObjectState;
        private ComponentDataType topComponentState;
        private ComponentDataType topTransformState;
        /// <summary>
        /// While a flag is true and its cached value is null, the matching getter tries to load. It
        /// becomes false once a load returns data, so a null later assigned through the setter is
        /// not reloaded.
        /// </summary>
        private bool tryTopComponentState = true;
        private bool tryTopTransformState = true;
        private List<iSimState> simStateTypes = new List<iSimState>();
        private string _UID = string.Empty;
        public SimState()
        {
            generateGUID();
        }

        /// <summary>
        /// Copies the public settings and the cached hierarchy snapshot but generates a new UID.
        /// simStateTypes ends up as the same list object as the source's, so adding to one adds to
        /// both. The component and transform caches are not copied and load again on first access.
        /// </summary>
        public SimState(SimState ss)
        {
            Name = ss.Name;
            CurrentCameraLocator = ss.CurrentCameraLocator;
            PathToGameObjectStateFile = ss.PathToGameObjectStateFile;
            StateAnimation = ss.StateAnimation;
            smoothCam = ss.smoothCam;
            smoothCamSpeed = ss.smoothCamSpeed;
            StartFrame = ss.StartFrame;
            EndFrame = ss.EndFrame;
            AnimationSpeed = ss.AnimationSpeed;
            Loop = ss.Loop;
            PlayOnStart = ss.PlayOnStart;
            loadFirstFrame = ss.loadFirstFrame;
            TransformWithCurrentCameraLocator = ss.TransformWithCurrentCameraLocator;
            topGameObjectState = ss.topGameObjectState;
            simStateTypes = ss.simStateTypes;
            generateGUID();
        }

        /// <summary>
        /// Assigns every Serializable property assuming the SOURCE file is loaded into memory. Useful for loading 
        /// resources more quickly.
        /// </summary>
        public void preload()
        {
            // Each self-assignment runs the lazy getter, so the files are read now and the results
            // stay cached.
            TopGameObjectState = TopGameObjectState;
            TopTransformState = TopTransformState;
            TopComponentState = TopComponentState;
        }

        #region Getters/Setters

        [XmlAttribute("UID")]
        public string UID
        {
            get { return _UID; }
            set { _UID = value; }
        }

        public void generateGUID()
        {
            // Called by both constructors, so a copy never shares its source's UID; XML
            // deserialization can still overwrite it through the UID setter.
            UID = Guid.NewGuid().ToString();
        }

        [XmlIgnore]
        public GameObjectState TopGameObjectState
        {
            get
            {
                // There is no failure flag here: while the snapshot stays null, every access tries
                // both readers again.
                if (topGameObjectState == null)
                {
                    if (!string.IsNullOrEmpty(PathToGameObjectStateFile))
                    {
                        bool readFail = false;
                        try
                        {
                            // First tries the stream format, with ".xml" in the path swapped for
                            // DEFAULT_EXTENTION; for example "States/A.xml" becomes "States/A"
                            // followed by that extension.
                            topGameObjectState = GameObjectReader_Stream.readFromResources(PathToGameObjectStateFile.Replace(".xml", GameObjectState_Stream.DEFAULT_EXTENTION));
                        }
                        catch (Exception e)
                        {
                            Debug.Log(e.ToString());
                            readFail = true;
                        }

                        if (readFail)
                        {
                            try
                            {
                                // The fallback deserializes the original XML path. A second
                                // failure is only logged, and the result stays null.
                                topGameObjectState = cauSerializer.deserializeFromResources<GameObjectState>(PathToGameObjectStateFile, null);
                            }
                            catch (Exception)
                            {
                                Debug.Log(".goState not found at " + PathToGameObjectStateFile);
                            }
                        }
                        return topGameObjectState;
                    }
                }

                return topGameObjectState;
            }
            set
            {
                topGameObjectState = value;
            }
        }

        [XmlIgnore]
        public ComponentDataType TopComponentState
        {
            get
            {
                if (tryTopComponentState && topComponentState == null)
                {
                    if (!string.IsNullOrEmpty(PathToGameObjectStateFile))
                    {
                        ComponentReader_XML r = new ComponentReader_XML();
                        // Every occurrence of "State" in the path becomes "ComponentState":
                        // "Sims/HeartState.xml" turns into "Sims/HeartComponentState.xml", and any
                        // "State" in folder names is replaced too.
                        r.loadFromResource(PathToGameObjectStateFile.Replace("State", "ComponentState"));
                        r.ToString();
                        topComponentState = r.getTopWindowDataType();
                        tryTopComponentState = topComponentState == null;
                        return topComponentState;
                    }
                }

                return topComponentState;
            }
            set
            {
                topComponentState = value;
            }
        }

        [XmlIgnore]
        public ComponentDataType TopTransformState
        {
            get
            {
                if (tryTopTransformState && topTransformState == null)
                {
                    if (!string.IsNullOrEmpty(PathToGameObjectStateFile))
                    {
                        try
                        {
                            // Existence is checked on the full file path under the data folder, but
                            // the reader loads the resource-relative path. Any exception is swallowed and leaves the
                            // value null, so the next access retries.
                            string path = Path.Combine(Application.dataPath, PathToGameObjectStateFile).Replace("State", "TransformState");
                            if (File.Exists(path))
                            {
                                ComponentReader_XML r = new ComponentReader_XML();
                                r.loadFromResource(PathToGameObjectStateFile.Replace("State", "TransformState"));
                                r.ToString();
                                topTransformState = r.getTopWindowDataType();
                                tryTopTransformState = topTransformState == null;
                            }
                        }
                        catch (Exception)
                        {
                        }

                        return topTransformState;
                    } 
                }

                return topTransformState;
            }
            set
            {
                topTransformState = value;
            }
        }

        [XmlIgnore]
        public List<iSimState> SimStateTypes
        {
            get { return simStateTypes; }
            set { simStateTypes = value; }
        }

        #endregion

        /// <summary>
        /// Opens the scene's sim, merges its live hierarchy into the snapshot loaded through
        /// TopGameObjectState, writes the result with Save and closes the sim again.
        /// </summary>
        public void Regenerate(SimScene scene)
        {
            scene.OpenSim();
            Regenerate(scene.TopGameObject, TopGameObjectState);
            Save(scene);
            scene.CloseSim();
        }

        /// <summary>
        /// Rebuilds topState.GameObjectList from topGO's direct children. Only active children
        /// without GameObjectState.IgnoreTag are kept. A child whose name matches an existing entry
        /// reuses that entry and is merged recursively; any other child gets a new GameObjectState.
        /// Entries for children that are gone, inactive or ignored are dropped because the list is
        /// replaced. If two children share a name, Find returns the first match, so both reuse one
        /// entry.
        /// </summary>
        public void Regenerate(GameObject topGO, GameObjectState topState)
        {
            if (topState != null)
            {
                // The names must match; otherwise nothing changes and only a log line is written.
                if (topGO.name == topState.gameObjectName)
                {
                    List<GameObjectState> newGOStates = new List<GameObjectState>();
                    for (int i = 0; i < topGO.transform.childCount; i++)
                    {
                        if (topGO.transform.GetChild(i).gameObject.tag != GameObjectState.IgnoreTag)
                        {
                            if (topGO.transform.GetChild(i).gameObject.activeSelf)
                            {
                                GameObjectState gos;
                                if ((gos = topState.GameObjectList.Find(x => x.gameObjectName == topGO.transform.GetChild(i).name)) == null)
                                {
                                    gos = new GameObjectState(topGO.transform.GetChild(i).gameObject, topState);
                                    newGOStates.Add(gos);
                                }
                                else
                                {
                                    newGOStates.Add(gos);
                                    Regenerate(topGO.transform.GetChild(i).gameObject, gos);
                                }
                            }
                        }
                    }
                    topState.GameObjectList = newGOStates;
                }
                else
                {
                    Debug.Log("top GameObject name is different from original top GameObject name. Regenerate failed.");
                }
            }
            else
            {
                Debug.Log("Regenerate topState null");
            }
        }


        /// <summary>
        /// Runs the same open, build, save and close sequence as Regenerate, but discards the old
        /// snapshot and builds a fresh one.
        /// </summary>
        public void Generate(SimScene scene)
        {
            scene.OpenSim();
            Generate(scene.TopGameObject);
            Save(scene);
            scene.CloseSim();
        }

        public void Generate(GameObject topGameObject)
        {
            // A null object only logs an error and keeps any previous snapshot.
            if (topGameObject != null)
            {
                topGameObjectState = new GameObjectState(topGameObject);
            }
            else
            {
                Debug.LogError("SimState Generate Error: Scene TopGameObject is Null");
            }
        }

        public void Save(SimScene scene)
        {
            Debug.LogWarning("Save SimState " + Name);
            if (!string.IsNullOrEmpty(PathToGameObjectStateFile))
            {
                // Writes the cached field rather than TopGameObjectState, so nothing is
                // lazy-loaded here. The target is the module resource path concatenated directly
                // with the state path, with ".xml" swapped for DEFAULT_EXTENTION.
                GameObjectWriter_Stream.write(scene.sim.PathToModuleResources + PathToGameObjectStateFile.Replace(".xml", GameObjectState_Stream.DEFAULT_EXTENTION), topGameObjectState);
            }
            else
            {
                Debug.LogError("SimState Generate Error: PathToGameObjectStateFile is Null of Empty");
            }
        }
    }
}
