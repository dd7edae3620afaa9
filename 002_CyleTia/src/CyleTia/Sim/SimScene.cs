/*
 * Ties a serialized description (scene name, root object name, camera object name and a list of
 * SimStates) to a Unity scene that is loaded additively during play. OpenSim starts a coroutine
 * that loads the scene; TopGameObject then finds the root by name and caches its materials,
 * animation clips and locator cameras. Load picks states by name into a queue and applies one once
 * the root exists, polling on later updates if needed: object activity, renderers and materials,
 * transforms, then the camera, then a StateAnimationController. When that controller reports an
 * animation complete, the next queued state is loaded. CloseSim stops animation, unloads the scene
 * and drops the cached objects so a later open finds them again.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Castle.Serialization;
using Castle.Generics;
using Castle.Utilities;
using System.Xml.Serialization;

using Castle;
using AnimationState = Castle.cuiAnimatedTexturedWindow.AnimationState;

namespace CyleTia.Sim {
	
	/// <summary>
	/// XmlSerializer writes the public read-write members without XmlIgnore: SceneName,
	/// CameraGameObjectName, TopGameObjectName, the SimStates list and also the Show property.
	/// </summary>
	[XmlTypeAttribute("CyleTia.Sim.SimScene")]
	public class SimScene : iSerializable, AnimationController {
		#region Globals
		/// <summary>
		/// Cache keyed by material name, seeded with "DEFAULT" mapped to null; built once by
		/// getMaterials and kept across close and reopen.
		/// </summary>
		protected Dictionary<string, Material> materials = null;
		/// <summary>
		/// Camera GameObjects under the root, keyed by GameObject name, excluding the main sim
		/// camera; null until built and reset to null on close.
		/// </summary>
		Dictionary<string, GameObject> cameras = null;
		/// <summary>
		/// Clip list with "NONE" at index 0; null until built and reset on close.
		/// </summary>
		List<SimAnimation> animations = null;
		/// <summary>
		/// State last applied by loadState; compared by reference so the same state is not
		/// reapplied to objects.
		/// </summary>
		SimState currentSimState=null;
		/// <summary>
		/// Pending state kept in a field so tryloadState can apply it on a later update; a second
		/// Load before it applies replaces it.
		/// </summary>
		SimState _loadState=null;
		/// <summary>
		/// Scratch slot set at the start of each applyGameObjectState call and used before that
		/// call recurses into children.
		/// </summary>
		Renderer renderer=null;
		
		
		protected GameObject topGameObject = null;
		protected GameObject cameraGameObject = null;
		protected Camera simCamera = null;
		protected bool open = false;
		[XmlIgnore]
		private static int sceneNum = 0;
		/// <summary>
		/// Shared by all instances: caches GetComponent&lt;Renderer&gt; per GameObject, null
		/// results included, so an object is looked up once.
		/// </summary>
		protected static Dictionary<GameObject, Renderer> rendererDict = new Dictionary<GameObject, Renderer>();
		#endregion
		
        #region VARIABLES
		//SERIALIZED ATTRIBUTES
		string sceneName = string.Empty;
		/// <summary>
		/// Used as the scene name for LoadSceneAsync and UnloadSceneAsync and in ScenePath; while
		/// it is empty, OpenSim does nothing but log.
		/// </summary>
		public string SceneName{ 
			get{
				return sceneName;
			}
			set{
				sceneName=value;
			}
		}

		string cameraGameObjectName  = string.Empty;
		/// <summary>
		/// Name searched breadth-first under the root to find the main sim camera.
		/// </summary>
		public string CameraGameObjectName{ 
			get{
				return cameraGameObjectName;
			}
			set{
				cameraGameObjectName=value;
			}
		}

		string topGameObjectName = string.Empty;
		/// <summary>
		/// Found with GameObject.Find. In play mode the found object is renamed at once, so a later
		/// Find with this same name, e.g. from a second copy of the scene, cannot return it again.
		/// </summary>
		public string TopGameObjectName{ 
			get{
				return topGameObjectName;
			}
			set{
				topGameObjectName=value;
			}
		}

		
		/// <summary>
		/// Serialized as a SimStates element holding one State element per entry.
		/// </summary>
		[XmlArray("SimStates")]
		[XmlArrayItem("State")]
		public List<SimState> SimStates = new List<SimState>();
        /// <summary>
        /// Play order for the current load; Load(string) and Load(List) replace it, and
        /// HandleOnAnimationComplete walks it by currentStateIndex.
        /// </summary>
        List<SimState> QueuedSimStates=new List<SimState>();
		#endregion
		
		#region Dependencies
		
		[XmlIgnore]
		public string ScenePath {
			get {
				// Joins Assets, Project, the owning sim's name, Scenes and SceneName plus
				// ".unity"; needs sim to be found, or the sim.Name access fails.
				return UnityPaths.Join( "Assets", "Project", sim.Name, "Scenes", SceneName + ".unity" );
			}
		}
        
		[XmlIgnore]
		public Sim sim {
			get {
				//This cannot pass SceneName as parameter because it would not find the Sim that owns this scene
				//when new scene is assigned to prior to SceneName being assigned from XML
				return SimManager.getSimByScene( this );
			}
		}

		#region getDependencies
		
		
		
		
		
		//Current SimState loaded into memory
		[XmlIgnore]
		public SimState CurrentSimState{ 
			get{
				return currentSimState;
			}
		}
		[XmlIgnore]
		public Dictionary<string, Material> Materials{
			get{
				return getMaterials();
			}
		}
		
		/// <summary>
		/// Runs only when no cache exists yet and an owning sim is found; until then it returns
		/// null. Every material under Resources/Prefabs/Materials is added by name. The first one
		/// with a given name wins, and one named "DEFAULT" is skipped because that key is
		/// pre-seeded.
		/// </summary>
		Dictionary<string, Material> getMaterials(){
			
			if (materials == null && sim != null) {
				materials = new Dictionary<string, Material> () { { "DEFAULT", null } };
				Material[] ms = Resources.LoadAll<Material> ("Prefabs/Materials");
				for (int i=0; i<ms.Length; i++) {
					if(!materials.ContainsKey(ms [i].name)){
						materials.Add (ms [i].name, ms [i]);	
					}
				}
				
			}
			return materials;
		}
		[XmlIgnore]
		public Dictionary<string, GameObject> Cameras{
			get{
				return getCameras();
				
			}
		}
		
		/// <summary>
		/// Reads the topGameObject field, not the property, so nothing is built until the root has
		/// been found. Inactive children are included. If two cameras share a name, ToDictionary
		/// throws, the error is logged and the cache stays null, so the next call runs the whole
		/// pass again.
		/// </summary>
		Dictionary<string, GameObject> getCameras(){
			
			if (cameras == null) {
				if (topGameObject != null) {
					Camera[] cs = topGameObject.GetComponentsInChildren<Camera> (true);
					if(cs!=null){
						// The main sim camera is left out so that only the locator cameras are
						// disabled and can be used as targets.
						List<Camera> csl = cs.Where(x => x.gameObject != CameraGameObject).ToList();
						
						
						if(csl!=null){
							for (int i=0; i< csl.Count; i++) {
								
								csl [i].GetComponent<Camera> ().enabled = false; //This forces other cameras in the scene to be disabled to make sure MainCamera is explicitly enabled. 
							}
							
							try{
								cameras = csl.Select (y => y.gameObject).ToDictionary (z => z.name, z => z);
							}catch(Exception e){
								Debug.LogError("There is an error in the camera list. Check to see if you have any duplicate camera names.");
								Debug.LogException(e);
							}
						}
					}
					
				}
				
			}
			
			return cameras;
		}
		[XmlIgnore]
		public List<SimAnimation> Animations{
			get{
				return getAnimations();
			}
		}
		
		 /// <summary>
		 /// Built only once the root is known. Each clip on the root's legacy Animation component
		 /// is added once by name, with frame count = frameRate × length truncated, e.g. 30 fps ×
		 /// 2.5 s = 75. With no Animation component, the list holds only "NONE".
		 /// </summary>
		 List<SimAnimation> getAnimations(){
			
			if (animations == null) {
				if (topGameObject != null) {
					//Add "No Animation State" as NONE
					//Need to know the total numbers of frames for each animation in case of multiple SimState is in the view
					animations = new List<SimAnimation>(){new SimAnimation("NONE",0)};
					Animation anim=topGameObject.GetComponent<Animation> ();
					if(anim!=null){
						foreach (UnityEngine.AnimationState state in anim) {
							
							AnimationClip ac = state.clip;

							//if In the animation it does not exist in the list of animations, add it.
							if(!animations.Exists(q => q.Name==ac.name)){
								animations.Add (new SimAnimation (ac.name, (int)(ac.frameRate*ac.length)));
							}
							
						}
					}
				}
			}
			return animations;
		}
		#endregion
		#endregion
		[XmlIgnore]
		public bool IsLoaded {
			get {
				// Goes through the TopGameObject property, so asking whether the scene is loaded
				// also tries the root lookup and its cache building.
				return TopGameObject != null;
			}
		}
		protected bool FoundTopGameObject {
			get{
				return TopGameObject!=null;
			}
		}
        
		[XmlIgnore]
		public GameObject TopGameObject {
			get {
				if (topGameObject == null) {
					if (TopGameObjectName != string.Empty) {
						topGameObject = GameObject.Find (TopGameObjectName);

						//only in the case of PLAY, should we modify the name to avoid duplicate name
						if (Application.isPlaying) {
							if (topGameObject != null) {
								// E.g. two scenes whose roots are both "Root" become "Root.0" and
								// "Root.1" in lookup order, which keeps each later Find
								// unambiguous.
								topGameObject.name = topGameObject.name + "." + (sceneNum++);
							}
						}
						
						// These run after topGameObject is assigned, because getAnimations and
						// getCameras read that field and would build nothing before it.
						getMaterials();

						getAnimations();
						// caching cameras early still seems to work
						getCameras();
						// Outside play mode the iSimState Awake methods are called by hand across
						// the whole hierarchy first, then every Start, so no Start runs before all
						// Awakes.
						if (!Application.isPlaying) {
							recursiveAwake (topGameObject);
							recursiveStart (topGameObject);
						}
						
					} else {
						Debug.LogWarning ("empty TopGameObjectName");
					}               
				}
				return topGameObject;
			}
		}

		void SaveSimState()
		{
			currentSimState.Save (this);
		}
		
		[XmlIgnore]
		public GameObject CameraGameObject {
			get {
				// Needs a found root and a non-empty name; the result is cached until close clears
				// it.
				if (cameraGameObject == null && TopGameObject != null  && CameraGameObjectName != string.Empty) {
					cameraGameObject = findChildGameObject (CameraGameObjectName, TopGameObject);
				}
				return cameraGameObject;
			}
		}
		[XmlIgnore]
		public Camera SimCamera {
			get {
				if (simCamera == null) {
					// Assumes CameraGameObject was found; the Camera component is cached after the
					// first read.
					simCamera = CameraGameObject.GetComponent<Camera> ();
				}
				return simCamera;
			}
		}
		/// <summary>
		/// Raised by assync_OpenSim after the additive load finishes, not when a state is applied
		/// (see OnStateLoad).
		/// </summary>
		public event SimLoadedDelegate OnSimLoaded;
		public delegate void SimLoadedDelegate();
		
		
		#region open/close
		/// <summary>
		/// Coroutine run by CoroutineManager. The additive mode keeps the scenes already open, and
		/// yielding the AsyncOperation resumes only after the load is done.
		/// </summary>
		protected System.Collections.IEnumerator assync_OpenSim(CoroutineAgentInterface sender, System.Object param = null){
			
			AsyncOperation async = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync (this.SceneName, UnityEngine.SceneManagement.LoadSceneMode.Additive);
			yield return async;
			
			// Builds the camera dictionary only if the root was already found here, since
			// getCameras reads the cached field.
			getCameras ();
			
			if (OnSimLoaded != null) {
				OnSimLoaded ();
			}
			// The setter's IsLoaded check performs the first root lookup now that the scene
			// exists, then applies the stored flag. OpenSim set it to false, so the root is
			// deactivated unless Show was set to true meanwhile.
			this.Show = this.Show; //HACK Here to toggle proper visibility of SimObject
			
		}
		
		/// <summary>
		/// Repeat calls while open return at once. Outside play mode only the flags change and no
		/// scene is loaded; the root is then expected to be found by name in what is already open.
		/// </summary>
		public virtual void OpenSim() {
			if (open) {
				return;
			}
			if (!string.Equals (this.SceneName, string.Empty)) {
				open = true;
				show = false;
				if (Application.isPlaying) {
					
					CoroutineManager.get ().startCoroutine (assync_OpenSim, null);

				}
				
			} else {
				Debug.Log("SimScene.Open failed. No SceneName defined");
			}
			
		}

		/// <summary>
		/// The open flag is cleared before the unload coroutine runs, so a following OpenSim is not
		/// blocked by a close in progress.
		/// </summary>
		public virtual void CloseSim() {
			if (!open) {
				return;
			}
			open = false;
			CoroutineManager.get ().startCoroutine (assync_CloseSim, null);
			
		}
		
		
		/// <summary>
		/// Does nothing if the root was never found. Otherwise it stops animation (which also
		/// rewinds the queue), unloads the scene only in play mode, then drops every cached scene
		/// object so the next open rebuilds them. Materials and the shared renderer cache are kept.
		/// </summary>
		protected System.Collections.IEnumerator assync_CloseSim(CoroutineAgentInterface sender, System.Object param = null){
			if (topGameObject != null) {
				stop (string.Empty);
				
				

				if (animationController != null) {
					animationController.stopNow ();
					animationController = null;
				}


				if (Application.isPlaying) {
					AsyncOperation async = UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync (this.SceneName);
					yield return async;
				}
				
				topGameObject = null;
				cameraGameObject = null;
				simCamera = null;
				
				if(cameras!=null){
					cameras.Clear ();
				}
				cameras = null;
				
				animations.Clear ();
				animations = null;
				
				
				
				// The next play starts from the first queued state.
				currentStateIndex = 0;
				
				currentSimState=null;
				yield return null;
				
			}
		}
		#endregion
		
		
		
		/// <summary>
		/// Always replaces the queue; an unknown name logs and leaves the queue empty with nothing
		/// loaded.
		/// </summary>
		public void Load(string SimStateName) {
            QueuedSimStates = new List<SimState>();
            SimState simState;
            if ((simState = SimStates.Find(x => x.Name == SimStateName)) != null)
            {
                QueuedSimStates.Add(simState);
                Debug.Log("LOAD Scene " + simState.Name);
               
				Load(simState);
            }
            else
            {
                Debug.Log("Could not find SimState [" + SimStateName + "]");
            }
		}
        /// <summary>
        /// Names are resolved in the given order and unknown ones are skipped, e.g. ["A","X","B"]
        /// queues A,B. With startWith the named state is loaded only if it made it into the queue,
        /// e.g. startWith "B" loads B; otherwise the queue is still replaced but nothing loads.
        /// </summary>
        public void Load(List<string> simStates, string startWith=null)
        {
            QueuedSimStates = new List<SimState>();
            SimState simState;
            for (int i = 0; i < simStates.Count; i++)
            {
                if ((simState = SimStates.Find(x => x.Name == simStates[i])) != null)
                {
                    QueuedSimStates.Add(simState);
                    Debug.Log("LOAD Scene " + simState.Name);
                }
            }
            
            
            if (QueuedSimStates.Count > 0)
            {
                
               
                if (startWith != null)
                {
                    if ((simState = QueuedSimStates.Find(x => x.Name == startWith)) != null)
                    {
                        
                        Debug.Log("LOAD startWithScene " + simState.Name);
                        
                        Load(simState);
                    }
                }
                else {
                    
                    Load(QueuedSimStates[0]);
                }

               
            }
        }

        /// <summary>
        /// Opens the scene first if needed. If the root already exists, the state is applied now
        /// and OnStateLoad fires; otherwise it is applied on a later update by tryloadState.
        /// currentStateIndex is not changed here.
        /// </summary>
        public void Load(SimState state)
        {
            if (!open)
            {
                OpenSim();
            }
            _loadState = state;
            if (!FoundTopGameObject) {
                cuiWindowManager_Unity.get().OnUpdateOnce += tryloadState;
            } else {
                loadState(_loadState);
                OnStateLoad.fire(this, _loadState);
            }
        }

        /// <summary>
        /// Adds itself back to the once-per-update hook each time the root is still missing, so the
        /// check repeats until the scene has finished loading.
        /// </summary>
        void tryloadState()
        {
            if (!FoundTopGameObject) {
                cuiWindowManager_Unity.get().OnUpdateOnce += tryloadState;
            } else {
                loadState(_loadState);
                OnStateLoad.fire(this, _loadState);
            }
        }
        
        /// <summary>
        /// Any running controller is stopped and dropped first. When state is the one already
        /// applied, object, transform and camera work is skipped, but the animation controller is
        /// still rebuilt, so reloading the same state restarts its animation.
        /// </summary>
        protected virtual void loadState(SimState state) {
            if (currentSimState != null) {
                Debug.LogWarning("SimScene.loadState: " + state.Name + " currentSimState: " + currentSimState.Name);
            } else {
                Debug.LogWarning("SimScene.loadState: " + state.Name + " currentSimState: null");
            }

            if (animationController != null) {
                animationController.stopNow();
            }
            animationController = null;

            if (state != currentSimState) {
                currentSimState = state;
                
                // A null state clears the current state and leaves the objects as they are.
                if (state == null) {
                    return;
                }

                if (state.TopGameObjectState != null) {
                    applyGameObjectState (state.TopGameObjectState, null);
                } else {
                    Debug.LogWarning ("state.TopGameObjectState is NULL");
                }
                
                if (state.TopTransformState != null) {
                    applyTransformState (state.TopTransformState, null);
                }
                if(!string.IsNullOrEmpty(state.CurrentCameraLocator)){
                    if(state.smoothCam){
                        // The speed setting is turned into a duration, e.g. smoothCamSpeed 2 gives
                        // a 0.5 second tween.
                        AnimateCameraToPosition(state.CurrentCameraLocator, 1f/state.smoothCamSpeed, state.TransformWithCurrentCameraLocator );
                    }else{
                        MoveCameraToPosition(state.CurrentCameraLocator, state.TransformWithCurrentCameraLocator);
                    }
                }

            }
            // The controller is created only when the root has a legacy Animation component.
            if (TopGameObject.GetComponent<Animation>() != null) {
                loadStateAnimation (state);
            }
        }
        //recursively execute awake on all children simulationStates
        //this is to be executed once on load 
        private void recursiveAwake(GameObject go){
            if (go != null) {
                // NOTE: can't do GetComponents<iSimState>
                // WHY: case 17773, Can not get a specific interface using GetComponents
                iSimState[] simStates = go.GetComponents<Component> ().OfType<iSimState> ().ToArray ();
                for (int i = 0; i < simStates.Length; i++) {
                    simStates [i].Awake ();
                }
                
                //iterate through all sone objects
                for (int i = 0; i < go.transform.childCount; i++) {
                    
                    recursiveAwake (go.transform.GetChild (i).gameObject);
                }
            }
        }
        			

        /// <summary>
        /// Same walk as recursiveAwake but calls Start; public, so it can also be run on any
        /// subtree.
        /// </summary>
        public void recursiveStart(GameObject go){
            
            if (go != null) {
                // NOTE: can't do GetComponents<iSimState>
                // WHY: case 17773, Can not get a specific interface using GetComponents
                iSimState[] simStates=go.GetComponents<Component> ().OfType<iSimState>().ToArray();
                for (int i = 0; i < simStates.Length; i++) {
                    
                    simStates[i].Start();
                }
                
                //iterate through all sone objects
                for (int i = 0; i < go.transform.childCount; i++) {
                    recursiveStart (go.transform.GetChild (i).gameObject);
                }
            }
        }

		
		/// <summary>
		/// A null go means the root. It only ever activates objects, when the renderer should be
		/// on; it never deactivates them. Child states are matched to direct children by name, and
		/// missing children are created as empty GameObjects, so a state can add objects to the
		/// hierarchy.
		/// </summary>
		public void applyGameObjectState(GameObjectState state, GameObject go = null){
			
			if (go == null) {
				go = TopGameObject;
			}
			if(state==null){
				return;
			}
            renderer = null;
            // The cached value is used even when it is null.
            if (!rendererDict.TryGetValue(go, out renderer))
            {
                renderer = go.GetComponent<Renderer>();
                rendererDict[go] = renderer;
            }
            if (state.RendererEnabled && !go.activeSelf)
            {
                go.SetActive(true);
            }
            if (renderer != null) {
				SimClickable clickable;
				// Any existing click handler is removed on every apply and added again only when
				// the state is clickable, so the message always comes from the state being
				// applied.
				if((clickable=go.GetComponent<SimClickable>())!=null){
					clickable.RemoveComponent();
				}
				if(state.RendererEnabled){
					renderer.enabled=true;
					if(state.MaterialName!="DEFAULT"){
						if(state.Material==null){
                                                        
                            // The lookup writes into the state's own Material field, so the search
                            // runs once per state object. A name missing from the dictionary
                            // leaves it null, and that null is what gets assigned below.
                            Materials.TryGetValue(state.MaterialName, out state.Material);
						}
						if(renderer.material!=state.Material){
							renderer.material=state.Material;
						}
					}else{
						// For "DEFAULT", the renderer is changed only when the state carries a
						// defaultMaterial.
						if(state.defaultMaterial!=null || (!string.IsNullOrEmpty(state.defaultMaterialPath) && state.defaultMaterialPath.Contains("Resources/")) ){
                            if (state.defaultMaterial != null && renderer.material!=state.defaultMaterial)
                            {
                                renderer.material=state.defaultMaterial;
							}
						}
					}
					if(state.Clickable){
						go.AddComponent<SimClickable>().Message=state.Message;
					}
				}else{
					renderer.enabled=false;
				}
			}
			GameObjectState child=null;
			for (int i = 0; i < state.GameObjectList.Count; i++) {
				child=state.GameObjectList [i];
				// An exception in one child is logged and the remaining children are still
				// processed.
				try{
					GameObject childGO;
                                        if (!tryTransformFindChild(go.transform, child.gameObjectName, out childGO))
                                        {
                                                childGO=new GameObject(child.gameObjectName);
                                                childGO.transform.parent=go.transform;
                                        }
					applyGameObjectState(child, childGO);
				}catch(Exception){
                                        Debug.Log("SimState.applyGameObjectState Could not find child: " + child.gameObjectName);
				}
			}
		}

                /// <summary>
                /// Scratch slot reused by tryTransformFindChild.
                /// </summary>
                Transform tryTransformFindChild_Transform;
                
                /// <summary>
                /// Transform.Find searches direct children, and a name containing '/' is read as a
                /// path. On a miss it returns false with child set to null.
                /// </summary>
                public bool tryTransformFindChild(Transform transform, string childName, out GameObject child)
                {
                  
                        tryTransformFindChild_Transform = null;
                        tryTransformFindChild_Transform = transform.Find(childName);
                        if (tryTransformFindChild_Transform != null)
                        {
                                child = tryTransformFindChild_Transform.gameObject;
                                return true;
                        }
                        else {
                                child = null;
                                return false;
                        }
                }

		/// <summary>
		/// Writes recorded values onto a Transform by reflection. A public field is tried first and
		/// converted with Convert.ChangeType to the recorded type name. Properties are handled only
		/// for Vector3 and Quaternion, parsed from comma-separated text, e.g. "1,2,3" gives a
		/// Vector3 and "0,0,0,1" a Quaternion in x,y,z,w order. Other property types are left
		/// unchanged.
		/// </summary>
		public void applyTransformState(ComponentDataType state, Transform go = null){
			
			if (go == null) {
				go = TopGameObject.transform;
			}
			if(state==null || go==null){
				return;
			}
			for(int i=0; i<state.attributes.Count;i++){
				try{
				if(go.GetType().GetField(state.attributes[i].attr)!=null){

					go.GetType().GetField(state.attributes[i].attr).SetValue(go,Convert.ChangeType(state.attributes[i].value, System.Type.GetType(state.attributes[i].type)));
				}else if(go.GetType().GetProperty(state.attributes[i].attr)!=null){
                                    string[] stringvalues = state.attributes[i].value.Split(',');
                                        if(go.GetType().GetProperty(state.attributes[i].attr).PropertyType==typeof(Vector3)){
                                               
                                       
                                            
					go.GetType().GetProperty(state.attributes[i].attr).SetValue(go, new Vector3(Convert.ToSingle(stringvalues [0]), Convert.ToSingle(stringvalues[1]), Convert.ToSingle(stringvalues[2])), null);
                                        }else if(go.GetType().GetProperty(state.attributes[i].attr).PropertyType==typeof(Quaternion)){
                                            go.GetType().GetProperty(state.attributes[i].attr).SetValue(go, new Quaternion(Convert.ToSingle(stringvalues[0]), Convert.ToSingle(stringvalues[1]), Convert.ToSingle(stringvalues[2]), Convert.ToSingle(stringvalues[3])), null);
                                        }
                                            
				}
				}catch(Exception){
                                    Debug.Log("SimState.applyTransformState Could not assign attribute: " + state.attributes[i].attr);
				}
			}
			
			// Children are matched by index, not by name, so child states must follow the
			// transform's child order, and the transform needs at least as many children.
			for (int i=0; i<state.children.Count; i++) {
				applyTransformState (state.children [i], go.GetChild(i));
			}
		}

		
		


		/// <summary>
		/// Generic reflective copy onto any object. Each attribute goes to a field, else a
		/// property, else the object is cast to IList and the value is stored as a float at the
		/// attribute's own position, e.g. the third attribute "0.5" sets list[2] = 0.5f. A failure
		/// is logged and the loop continues.
		/// </summary>
		public void applyComponentState(ComponentDataType state, System.Object go){
			if(state==null || go == null){
				return;
			}
			//Attributes
			
			for(int i=0; i<state.attributes.Count;i++){
				try{
					if(go.GetType().GetField(state.attributes[i].attr)!=null){
						
						go.GetType().GetField(state.attributes[i].attr).SetValue(go,Convert.ChangeType(state.attributes[i].value, Type.GetType(state.attributes[i].type)));
					}else if(go.GetType().GetProperty(state.attributes[i].attr)!=null){
                                                
                                           
						go.GetType().GetProperty(state.attributes[i].attr).SetValue(go, Convert.ChangeType(state.attributes[i].value,Type.GetType(state.attributes[i].type)), null);
					}else{
						IList list = (IList)go;
						list[i] = Convert.ToSingle(state.attributes[i].value);
					}
				}catch(Exception ex){
                                    Debug.Log("SimState.applyComponentState Could not assign attribute: " + state.attributes[i].attr);
                                       Debug.LogError(ex);
				}
			}
			
			//Children
			ComponentDataType childState;
			
			for (int i=0; i<state.children.Count; i++) {
				childState=state.children [i];
						
				System.Object cd=null;
				// A child state is matched to a member by name; a null member is filled with a new
				// instance made by the parameterless constructor of the recorded type and stored
				// back before recursing. Child states with no matching member are skipped.
				if(go.GetType().GetField(childState.Name)!=null){
					cd=go.GetType().GetField(childState.Name).GetValue(go);
					if(cd==null){
						cd=Type.GetType(childState.Type).GetConstructor(new Type[0]).Invoke(null);
						go.GetType().GetField(childState.Name).SetValue(go,cd);
					}
				}else if(go.GetType().GetProperty(childState.Name)!=null){
					cd=go.GetType().GetProperty(childState.Name).GetValue(go,null);
					if(cd==null){
						cd=Type.GetType(childState.Type).GetConstructor(new Type[0]).Invoke(null);
						go.GetType().GetProperty(childState.Name).SetValue(go,cd, null);
					}
				}
				if(cd != null){
					applyComponentState(childState,cd);
				}
			}
		}
			
		

		/// <summary>
		/// The locator is a key in Cameras, i.e. the name of a locator camera's GameObject; unknown
		/// keys do nothing. The locator camera's settings are copied onto the main camera, which
		/// then snaps to the locator's pose. The main camera's orthographic flag is left as is;
		/// only the size or field of view matching the locator's projection is copied.
		/// </summary>
		public void MoveCameraToPosition(string locator, bool transformWithLocator){

			if(Cameras.ContainsKey(locator)){
				GameObject go = Cameras[locator];

                                if (go != null)
                                {
                                        if (go.GetComponent<Camera>()!=null)
                                        {
                                                CameraGameObject.GetComponent<Camera>().clearFlags=go.GetComponent<Camera>().clearFlags;
                                                if (go.GetComponent<Camera>().clearFlags==CameraClearFlags.Color||
                                                        go.GetComponent<Camera>().clearFlags==CameraClearFlags.SolidColor
                                                        || go.GetComponent<Camera>().clearFlags==CameraClearFlags.Skybox)
                                                {
                                                        CameraGameObject.GetComponent<Camera>().backgroundColor=go.GetComponent<Camera>().backgroundColor;
                                                }
                                                CameraGameObject.GetComponent<Camera>().cullingMask=go.GetComponent<Camera>().cullingMask;
                                                CameraGameObject.GetComponent<Camera>().nearClipPlane=go.GetComponent<Camera>().nearClipPlane;
                                                CameraGameObject.GetComponent<Camera>().farClipPlane =go.GetComponent<Camera>().farClipPlane;

                                                if (go.GetComponent<Camera>().orthographic)
                                                {
                                                        CameraGameObject.GetComponent<Camera>().orthographicSize =go.GetComponent<Camera>().orthographicSize;
                                                }
                                                else
                                                {
                                                        
                                                        CameraGameObject.GetComponent<Camera>().fieldOfView = go.GetComponent<Camera>().fieldOfView;
                                                }
                                        }
                                        // Killing tweens on the camera transform stops an earlier
                                        // AnimateCameraToPosition from moving it after the snap.
                                        DG.Tweening.DOTween.Kill(CameraGameObject.transform);
                                        CameraGameObject.transform.position = go.transform.position;
                                        CameraGameObject.transform.rotation = go.transform.rotation;
                                        TransformCopier trans=CameraGameObject.GetComponent<TransformCopier>();

                                        if (trans == null)
                                        {
                                                trans = CameraGameObject.AddComponent<TransformCopier>();
                                        }
                                        // With transformWithLocator the TransformCopier follows
                                        // the locator with no delay; otherwise it is disabled so
                                        // the camera stays where it was placed.
                                        if (transformWithLocator)
                                        {
                                                trans.copyAfterDelay(go.transform, 0f);
                                        }
                                        else {
                                                trans.enabled = false;
                                                
                                        }
                                }
				
			}
			
		}


		/// <summary>
		/// speed is used as the DOTween duration for every tween here. Clear flags, mask, clip
		/// planes and the projection mode switch at once, while the ortho size or field of view is
		/// tweened. OnCameraMoveDone fires from that tween, so it fires only when the locator has a
		/// Camera component.
		/// </summary>
		public void AnimateCameraToPosition(string locator, float speed, bool transformWithLocator){

			if(Cameras.ContainsKey(locator)){
				GameObject go = Cameras[locator];
				
				if(go!=null){
					if(go.GetComponent<Camera>()!=null){
                                       
                                               

                                                CameraGameObject.GetComponent<Camera>().clearFlags = go.GetComponent<Camera>().clearFlags;
                                                if (go.GetComponent<Camera>().clearFlags == CameraClearFlags.Color ||
                                                        go.GetComponent<Camera>().clearFlags == CameraClearFlags.SolidColor
                                                        || go.GetComponent<Camera>().clearFlags == CameraClearFlags.Skybox)
                                                {
                                                        CameraGameObject.GetComponent<Camera>().backgroundColor = go.GetComponent<Camera>().backgroundColor;
                                                }
                                            CameraGameObject.GetComponent<Camera>().cullingMask=go.GetComponent<Camera>().cullingMask;
						CameraGameObject.GetComponent<Camera>().nearClipPlane=go.GetComponent<Camera>().nearClipPlane;
						CameraGameObject.GetComponent<Camera>().farClipPlane =go.GetComponent<Camera>().farClipPlane;
						
						CameraGameObject.GetComponent<Camera>().orthographic =go.GetComponent<Camera>().orthographic;
						if(go.GetComponent<Camera>().orthographic){
							
							DG.Tweening.TweenSettingsExtensions.OnComplete(
                                                                DG.Tweening.DOTween.To(
                                                                   () => CameraGameObject.GetComponent<Camera>().orthographicSize,
                                                                       x => CameraGameObject.GetComponent<Camera>().orthographicSize = x,go.GetComponent<Camera>().orthographicSize, speed
                                                                   ),TweenCameraDone);
						}else{
							
                                                        DG.Tweening.TweenSettingsExtensions.OnComplete(
                                                                DG.Tweening.DOTween.To(
                                                                   () => CameraGameObject.GetComponent<Camera>().fieldOfView,
                                                                       x => CameraGameObject.GetComponent<Camera>().fieldOfView = x,go.GetComponent<Camera>().fieldOfView, speed
                                                                   )
                                                                ,TweenCameraDone);
						}
					}
					DG.Tweening.DOTween.Kill(CameraGameObject.transform);
					// Position and rotation are tweened only when the position differs; a locator
					// at the same position but a different rotation does not rotate the camera.
					if(CameraGameObject.transform.position != go.transform.position){
                                                DG.Tweening.ShortcutExtensions.DOMove(CameraGameObject.transform, go.transform.position, speed);
                                                DG.Tweening.ShortcutExtensions.DORotate( CameraGameObject.transform, go.transform.rotation.eulerAngles, speed);
					}
					
					TransformCopier copier=CameraGameObject.GetComponent<TransformCopier>();
					
					if(copier==null){
						copier=CameraGameObject.AddComponent<TransformCopier>();
					}
					if(transformWithLocator){
						// Following starts after a delay equal to the tween duration, so it does
						// not fight the move.
						copier.copyAfterDelay(go.transform,speed);
					}else{
						copier.enabled=false;
					}
				}
				
			}
			
		}

		/// <summary>
		/// Completion callback of the ortho size or field of view tween; relays it to
		/// OnCameraMoveDone subscribers.
		/// </summary>
		void TweenCameraDone(){
			
			
			if (OnCameraMoveDone != null) {
				OnCameraMoveDone.fire();
			}
		}
		
		
		[XmlIgnore]
		public Castle.Generics.ObservableEvent OnCameraMoveDone= new Castle.Generics.ObservableEvent();
		
		
		#region animation
		/// <summary>
		/// Recreated by loadState for each applied state; null when the state has no matching clip
		/// or the scene is closed.
		/// </summary>
		StateAnimationController animationController=null;
		[XmlIgnore]
		public StateAnimationController AnimationController{
			get{
				return animationController;
			}
		}
        //link up with model animation
		public void loadStateAnimation(SimState state){
                    if (TopGameObject.GetComponent<Animation>() != null && TopGameObject.GetComponent<Animation>()[state.StateAnimation] != null)
                    {
                        animationController = new StateAnimationController(state, topGameObject.GetComponent<Animation>());
                        animationController.OnAnimationStateChange += broadcast_OnAnimationStateChange;
                        animationController.onAnimationLoopDelegate.onFire += broadcast_onAnimationLoopDelegate;
                        animationController.OnAnimationComplete += HandleOnAnimationComplete;
                    }
			
		}
		
		/// <summary>
		/// Stops playback but keeps the controller and its subscriptions.
		/// </summary>
		public void unloadStateAnimation(){
			if(animationController!=null){
				animationController.stop();
			}
		}
		
		[XmlIgnore]
		public ObservableEvent onFinishPlayingAllStates{ 
			get{
				return _onFinishPlayingAllStates;
			}
			set{
				_onFinishPlayingAllStates=value;
			}
		}
		ObservableEvent _onFinishPlayingAllStates=new ObservableEvent();
		/// <summary>
		/// Completion names are matched against the queued state names. With queue A,B,C,
		/// completing "A" gives index 0 and loads B; completing "C" gives index 2, which equals the
		/// last position with more than one state queued, so the index goes back to 0 and the
		/// finish event fires. A single-state queue only fires. An unknown name gives −1 and loads
		/// the first queued state.
		/// </summary>
		void HandleOnAnimationComplete (string animationStateName){
			currentStateIndex = QueuedSimStates.FindIndex(x => x.Name == animationStateName);
			if (QueuedSimStates.Count > (currentStateIndex + 1))
            {
                currentStateIndex++;
                Load(QueuedSimStates[currentStateIndex]);
            }
			else if(QueuedSimStates.Count>1 && QueuedSimStates.Count==(currentStateIndex+1)){
					currentStateIndex=0;
					onFinishPlayingAllStates.fire();
				}
				else{
					onFinishPlayingAllStates.fire();
				}
            
		}
		
		
		/// <summary>
		/// Bounds-checked, so a stale index yields null instead of throwing.
		/// </summary>
		SimState CurrentState {
			get {
				if (QueuedSimStates.Count > 0 && currentStateIndex<QueuedSimStates.Count && currentStateIndex>=0) {
					return QueuedSimStates [currentStateIndex];
				}
				
				return null;
			}
		}
		
		[XmlIgnore]
		public string CurrentStateName{
			get{
				if(CurrentState!=null){
					return CurrentState.Name;
				}
				return string.Empty;
			}
			
		}
		
		
		//Due to the fact that the stateAnimationController is not set until the scene is loaded into Load()
		//We need to keep a static state variable
		bool _Autoplay=false;
		[XmlIgnore]
		public bool AutoPlay{
			
			get{
				if(animationController!=null){
					return animationController.AutoPlay;
				}else{
					return _Autoplay;
				}
			}
			set{
				_Autoplay=value;
				if(animationController!=null){
					animationController.AutoPlay=value;
				}
			}
		}
		bool playAll=false;
		[XmlIgnore]
		public bool PlayAll{
			
			get{
				if(animationController!=null){
					return animationController.PlayAll;
				}else{
					return playAll;
				}
			}
			
			set{
				playAll=value;
				if(animationController!=null){
					animationController.PlayAll=value;
				}
			}
		}
		
		
		bool _Loop=false;
		[XmlIgnore]
		public bool Loop{
			get{
				if(animationController!=null){
					return animationController.Loop;
				}else{
					return _Loop;
				}
			}
			set{
				_Loop=value;
				if(animationController!=null){
					animationController.Loop=value;
				}
			}
		}

		
		//For optimization reason
		[XmlIgnore]
		public AnimationState State{
			get{
				if(animationController!=null){
					return animationController.State;
				}else{
					return AnimationState.STOPPED;
				}
			}
		}
		
		//not to be confused with informing "methods" that animation loop is complete
		//we are informing that the total CONTROLLER should stop on loop of SINGLE Animation
		//not to be confused with PlayAll tells animationController not stop after one animation
		
		//this should not be used to infer the end of animation.
		ObservableEvent _onAnimationLoopDelegate=new ObservableEvent();
		[XmlIgnore]
		public ObservableEvent onAnimationLoopDelegate{
			get{
				return _onAnimationLoopDelegate;
			}
			set{
				_onAnimationLoopDelegate=value;
			}
		}
		
		
		/// <summary>
		/// Relays the current controller's loop event through this scene's own event.
		/// </summary>
		void broadcast_onAnimationLoopDelegate (ObservableEventBase e){
			_onAnimationLoopDelegate.fire();
		}
		
		
		ObservableEvent<AnimationController, string, AnimationState> _OnAnimationStateChange=new ObservableEvent<AnimationController, string, AnimationState>();
		[XmlIgnore]
		public ObservableEvent<AnimationController, string, AnimationState> OnAnimationStateChange{
			get{
				return _OnAnimationStateChange;
			}
			set{
				_OnAnimationStateChange=value;
			}
		}
		
		
		/// <summary>
		/// Re-raises with this scene as the sender, so listeners see the scene rather than the
		/// short-lived controller.
		/// </summary>
		void broadcast_OnAnimationStateChange(AnimationController sender, string animationName, AnimationState state){
			OnAnimationStateChange.fire(this,animationName,state);
		}

		
		ObservableEvent<AnimationController, string> _onStop=new ObservableEvent<AnimationController, string>();
		[XmlIgnore]
		public ObservableEvent<AnimationController, string> OnStop{
			get{
				return _onStop;
			}
			set{
				_onStop=value;
			}
		}
		/// <summary>
		/// 0 when no controller exists.
		/// </summary>
		public float Progress{
			
			get{
				if(animationController != null){
					return animationController.Progress;
					
				}
				
				return 0f;
			}
		}
		
		#endregion
		
		#region AnimationController
		
		//Plays all animation, including the scene action queue
		//a scene action might wish to play just one action; do not implement here
		//should be used on Show()|Enable() and OnLoad()
		public void play(string animation){
            // With more than one state queued, the state at currentStateIndex is loaded first when
            // it is not the one applied, e.g. after stop rewinds the index to 0 while B is
            // showing, play reloads A.
            if (QueuedSimStates.Count>1 && currentStateIndex < QueuedSimStates.Count && QueuedSimStates[currentStateIndex] != currentSimState)
            {

                Load(QueuedSimStates[currentStateIndex]);
            }
			if (animationController != null) {
                                Debug.Log("SimScene.play - Load state index:" + currentStateIndex);
				// Removing before adding leaves exactly one completion subscription, since
				// loadStateAnimation subscribes and pause and stop unsubscribe.
				animationController.OnAnimationComplete -= HandleOnAnimationComplete;
				animationController.OnAnimationComplete += HandleOnAnimationComplete;
                animationController.play();
			}
			 
			
		}
		
		//should be used on Hide()|Disable() and OnUnload()
		public void pause(string animation){
			// Unsubscribing stops a completion from advancing the queue while paused; play
			// subscribes again.
			if(animationController!=null){
				animationController.pause();
			   animationController.OnAnimationComplete -= HandleOnAnimationComplete;
			}
		}
		//should be used on Hide()|Disable() and OnUnload()
		public void stop(string animation){
			if(animationController!=null){
				// The rewind happens only when a controller exists; without one the index is kept.
				currentStateIndex=0;//play from beginning of animation queue
				animationController.stop();
                animationController.OnAnimationComplete -= HandleOnAnimationComplete;
				}
		}
		//sometimes you wish to reset to 0 and replay
		public void reset(){
			stop(string.Empty);
			play(string.Empty);
		}
		bool show;
		/// <summary>
		/// The flag is stored even before the scene is loaded; assync_OpenSim applies it after
		/// loading. In play mode the setter also tries the root lookup through IsLoaded.
		/// </summary>
		public virtual bool Show {
			get {
				return show;
			}
			set {
				show = value;
				if (Application.isPlaying && IsLoaded && TopGameObject != null) {
					TopGameObject.SetActive(show);
				}
			}
		}
		#endregion
		
		#region Utilities
		
		
		/// <summary>
		/// Searches from the root, so the root must already be found.
		/// </summary>
		public GameObject findGameObjectInSimScene(string goName){
			return findChildGameObject (goName, TopGameObject);
		}
		/// <summary>
		/// Checks the parent itself first, then one depth level at a time in child order, so the
		/// shallowest match wins, e.g. Root/Cam is returned before Root/Rig/Cam. parentToSearch
		/// must not be null.
		/// </summary>
		static GameObject findChildGameObject(string name, GameObject parentToSearch){
			// Perform Breadth-First traversal since we know that the GameObject is likely closer to the surface in this scene
			Queue<GameObject> searchQueue = new Queue<GameObject>();
			searchQueue.Enqueue(parentToSearch);
			
			while(searchQueue.Count > 0){
				GameObject dequeued = searchQueue.Dequeue();
				if(dequeued.name == name){
					return dequeued;
				}
				if(dequeued.transform != null){
					for(int i=0; i<dequeued.transform.childCount; i++){
						searchQueue.Enqueue(dequeued.transform.GetChild(i).gameObject);
					}
				}
			}
			return null;
		}
		#endregion
		
        /// <summary>
        /// Fired right after loadState applies the pending state, whether that happened inside Load
        /// or on a later update.
        /// </summary>
        [XmlIgnore]
        public Castle.Generics.ObservableEvent<SimScene, SimState> OnStateLoad = new Castle.Generics.ObservableEvent<SimScene, SimState>();
		/// <summary>
		/// Position in QueuedSimStates; set by the completion handler and rewound to 0 by stop and
		/// close.
		/// </summary>
		int currentStateIndex=0;
		
	}
	
}
