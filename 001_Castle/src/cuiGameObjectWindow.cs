/*
 * Hosts a Unity GameObject inside a window, either one handed in or one instantiated from a prefab
 * resource path. Setting the path runs applyResourcePath, which withdraws the prefab from
 * caResourcePool, instantiates it with renderers and cameras disabled, and passes it to
 * setGameObject. setGameObject is where the object is swapped: it applies the stored prefab
 * transform, raises OnObjectChange, rebuilds the MeshWindowManager for this window and its
 * game-object subwindows, and returns the replaced object to cauGameObjectPool when this window
 * had instantiated it. Alignment, Z compression and the prefab transform values are properties
 * that round-trip through window data attributes.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Globalization;
using Castle.Units;

using System.Xml.Serialization;

namespace Castle{
	public class cuiGameObjectWindow : cuiGraphicControl
	{
		
		//Assist attributes
		protected UnityEngine.Renderer[] renderers;
		/// <summary>
		/// The hosted object, null until one is given or a prefab is loaded; change it only through
		/// setGameObject or UnityGameObject so the event, mesh managers and pooling stay in step
		/// with it.
		/// </summary>
		protected UnityEngine.GameObject unityGameObject;
		/// <summary>
		/// Backing delegate for OnObjectChange, raised from setGameObject only for a non-null
		/// object that differs from the current one.
		/// </summary>
		private Defines.GameObjectWindowDelegate onObjectChange;
		/// <summary>
		/// True only while the current object was instantiated here from a prefab; it decides
		/// whether the object goes back to cauGameObjectPool when it is replaced or when the window
		/// is destroyed.
		/// </summary>
		protected bool selfInstantiatedObject = false;
		
		//Prefab Transformations
		bool enablePrefabTransform = false;
		protected Vector3 prefabRotation;
		/// <summary>
		/// A prefabScale of Vector3.zero marks the three prefab values as not yet captured:
		/// applyResourcePath then fills them from the first instance, and setGameObject applies
		/// them only once the scale is non-zero.
		/// </summary>
		protected Vector3 prefabScale;
		protected Vector3 prefabPos;
		/// <summary>
		/// Owned by this window: disposed and recreated by updateMeshManager each time the object
		/// or the window manager changes.
		/// </summary>
		private MeshWindowManager meshManager = null;
		
		/// <summary>
		/// Holds the replaced object inside setGameObject until it is decided whether it goes back
		/// to the pool.
		/// </summary>
		private GameObject temp;
		
		//Internal Attributes
		protected Defines.AlignmentHorizontal alignHorz = Defines.AlignmentHorizontal.CENTER;
		protected Defines.AlignmentVertical alignVert = Defines.AlignmentVertical.MIDDLE;
		
		protected bool compressZAxis = true;
		
		/// <summary>
		/// The object goes through setGameObject so a supplied object gets the same setup as one
		/// assigned later; selfInstantiatedObject stays false, so this window never pools it.
		/// </summary>
		protected cuiGameObjectWindow(cuiWindow parent, GameObject gameObject, string name)
			:base(parent, name)
		{
			setGameObject(gameObject);
		}
		
		/// <summary>
		/// Creates the window empty and then sets PrefabPath, which loads and instantiates the
		/// prefab through applyResourcePath, so the resulting object counts as self-instantiated.
		/// </summary>
		public static cuiGameObjectWindow makeGameObjectWindow(cuiWindow parent, string prefabResource, string name = ""){
			GameObject temp = null;
			cuiGameObjectWindow returnVal = cuiGameObjectWindow.makeGameObjectWindow(parent,temp,name);
			returnVal.PrefabPath = prefabResource;
			
			return returnVal;
		}
		
		/// <summary>
		/// Picks the platform subclass from Defines.UseCastleImpl; for any other implementation
		/// value no window is created and null is returned.
		/// </summary>
		public static cuiGameObjectWindow makeGameObjectWindow(cuiWindow parent, GameObject gameObject, string name = ""){
			cuiGameObjectWindow returnWindow = null;
			if(Defines.UseCastleImpl == Defines.CastleImplementation.UNITY){
				returnWindow = cuiGameObjectWindow_Unity.makeGameObjectWindow_Unity(parent, gameObject, name);
			}else if(Defines.UseCastleImpl == Defines.CastleImplementation.UNITY3D){
				returnWindow = cuiGameObjectWindow_Unity3D.makeGameObjectWindow_Unity3D(parent, gameObject, name);
			}
			return returnWindow;
		}
		
		[XmlIgnore]
		public override cuiWindowManager WindowManager{ 
			// A new manager can bring a different camera, so the mesh manager of this window and
			// of each direct cuiGameObjectWindow child is rebuilt; each child rebuilds from its
			// own object.
			set{
				base.WindowManager = value;
				updateMeshManager(this);
				
				//Update all SubWindows that take Meshes
				for(int i = 0 ; i < SubWindows.Count; ++i){
					if(SubWindows[i] is cuiGameObjectWindow){
						(SubWindows[i] as cuiGameObjectWindow).updateMeshManager(this);
					}
				}
			}
			get{
				return base.WindowManager;
			}
		}
		
		protected override void destroyThis (){
			// Base teardown runs first; the hosted object is returned to the pool only when this
			// window instantiated it, and an object passed in from outside is left alone.
			base.destroyThis();
			if(selfInstantiatedObject && unityGameObject != null){
				cauGameObjectPool.DestroyThis(unityGameObject);
			}
		}
		
		protected override void applyResourcePath(string path){
			if(ResourcePath != string.Empty){
	            //Load the Game Object and Instantiate it.
				try{					
					// A missing resource or a non-GameObject result gives null and an error log,
					// and any exception is logged rather than thrown; in both cases the previous
					// object stays in place.
					GameObject fab = caResourcePool.withdraw(ResourcePath, typeof(GameObject)) as GameObject;
					
					if(fab != null){
												
						GameObject go = UnityEngine.Object.Instantiate(fab);
						
						// Renderers are cached and switched off, so the instance stays invisible
						// until showGameObject turns them on.
						renderers = go.GetComponentsInChildren<Renderer>();
						for(int i = 0 ; i < renderers.Length; ++i){
							renderers[i].enabled = false;
						}
						
						//Make sure all Cameras are disabled within this Prefab
						Camera[] cams = go.GetComponentsInChildren<Camera>();
						foreach(Camera c in cams){
							c.enabled = false;
						}
						
						//prefab transformation
							if(prefabScale == Vector3.zero){
								// First load only: position defaults to (0.5, -0.5, 0) while
								// rotation and scale come from the fresh instance. For example, an
								// instance with scale (1,1,1) stores (1,1,1), which makes
								// prefabScale non-zero, so setGameObject applies these values
								// right after.
								prefabPos = new UnityEngine.Vector3(0.5f, -0.5f, 0.0f);
								prefabRotation = go.transform.eulerAngles;
								prefabScale = go.transform.localScale;
							}
					
						// setGameObject runs while selfInstantiatedObject still describes the
						// previous object, so a previously instantiated prefab is pooled and an
						// externally supplied one is not; only afterwards is the new instance
						// marked as owned.
						setGameObject(go);
						selfInstantiatedObject = true;
					} else{
						Debug.LogError("cuiGameObjectWindow could not instantiate prefab at path: " + path);
					}
		        } catch(Exception e){
					Debug.LogError("Exception - cuiGameObjectWindow.applyResourcePath - cuiGameObjectWindow could not instantiate prefab at path: " + path + "\n\n message: " + e.Message);
				}
	        }else{
				// An empty path clears the object; the old one is pooled inside setGameObject if
				// it was instantiated here, before the flag is reset.
				setGameObject(null);
				selfInstantiatedObject = false;
			}
		}
		
		public override object Resource{
			get{
				return unityGameObject;
			}
		}
		
		public GameObject UnityGameObject{
			get { 
				return unityGameObject; 
			} set { 
				// The cached renderers are dropped so showGameObject collects them again from the
				// new object, and the flag is cleared after the swap so only an old,
				// self-instantiated object gets pooled.
				setGameObject(value);
				renderers = null;
				selfInstantiatedObject = false;
			}
		}

		public event Defines.GameObjectWindowDelegate OnObjectChange{ 
			// Lock-free subscribe: combine with a snapshot of the delegate and store the result
			// with CompareExchange only if the field still holds that snapshot, retrying otherwise
			// so a concurrent add or remove is not lost.
			add{
				Defines.GameObjectWindowDelegate oldDel = onObjectChange;
				Defines.GameObjectWindowDelegate assumedValue;
				do{
					assumedValue = oldDel;
					oldDel = System.Threading.Interlocked.CompareExchange<Defines.GameObjectWindowDelegate>(ref onObjectChange, (Defines.GameObjectWindowDelegate)System.Delegate.Combine(assumedValue, value), oldDel);
				}while(oldDel != assumedValue);			
			} remove{
				// Removal uses the same retry loop with Delegate.Remove.
				Defines.GameObjectWindowDelegate oldDel = onObjectChange;
				Defines.GameObjectWindowDelegate assumedValue;
				do{
					assumedValue = oldDel;
					oldDel = System.Threading.Interlocked.CompareExchange<Defines.GameObjectWindowDelegate>(ref onObjectChange, (Defines.GameObjectWindowDelegate)System.Delegate.Remove(assumedValue, value), oldDel);
				}while(oldDel != assumedValue);			
			}
			
		}
		
		
		/// <summary>
		/// Alias of ResourcePath; setting it loads the prefab through applyResourcePath.
		/// </summary>
		public string PrefabPath{
			get { return ResourcePath; } set { ResourcePath = value; }
		}
		
		public bool EnablePrefabTransform{
			get { return enablePrefabTransform; } 
			// Turning the flag on writes the stored position, rotation and scale to the current
			// object at once; turning it off leaves the object's transform as it is.
			set {
				enablePrefabTransform = value;
				if(enablePrefabTransform) {
					applyPrefabTransform();
				}
			}
		}

        public void applyPrefabTransform()
        {
            // Does nothing while the flag is off or no object is set.
            if(enablePrefabTransform && UnityGameObject != null){
				UnityGameObject.transform.localPosition = prefabPos;
				UnityGameObject.transform.eulerAngles = prefabRotation;
				UnityGameObject.transform.localScale = prefabScale;
			}
        }
		
		/// <summary>
		/// Each prefab setter stores the value and writes it to the live object only when
		/// EnablePrefabTransform is on; otherwise the value takes effect at the next setGameObject,
		/// once prefabScale is non-zero.
		/// </summary>
		public Vector3 PrefabRotation{
			get { return prefabRotation; } set { prefabRotation = value; if(EnablePrefabTransform && UnityGameObject != null){ UnityGameObject.transform.eulerAngles = prefabRotation; }; }
		}
		
		public Vector3 PrefabScale{
			get { return prefabScale; } set { prefabScale = value; if(EnablePrefabTransform && UnityGameObject != null){ UnityGameObject.transform.localScale = prefabScale; }; }
		}
		
		public Vector3 PrefabPos{
			get { return prefabPos; } set { prefabPos = value; if(EnablePrefabTransform && UnityGameObject != null){ UnityGameObject.transform.localPosition = prefabPos; }; }
		}
		
		/// <summary>
		/// The sender is not used; the rebuild always uses this window and its own UnityGameObject.
		/// </summary>
		protected void updateMeshManager(cuiManagedObject sender){
			updateMeshManager(this, UnityGameObject);
		}
		
		protected virtual void updateMeshManager(cuiWindow win, GameObject gameObject){
			
			// The previous manager is disposed first, so each window has at most one; with a null
			// object none is created.
			if(meshManager != null){
				meshManager.Dispose();
				meshManager = null;
			}
			
			if(gameObject != null){
				UnityEngine.Camera cam = null;
				// Without a window manager the mesh manager gets a null camera; the WindowManager
				// setter rebuilds it once a manager is assigned.
				if(WindowManager != null){ cam = WindowManager.camera; }
				
				meshManager = new MeshWindowManager(this, cam, gameObject);
				meshManager.createMeshWindowsFor(this);
			}
		}
		
		protected virtual void setGameObject(UnityEngine.GameObject newGameObject){
			
			// Assigning the object already held does nothing: no event, no rebuild and no pooling.
			if(unityGameObject != newGameObject){
				temp = unityGameObject;
				
				unityGameObject = newGameObject;
				// Clearing to null raises no event and leaves the mesh managers untouched; only
				// the pooling step below runs.
				if(newGameObject != null){
					// The stored prefab transform is applied to a new object once a scale has been
					// stored, whether or not EnablePrefabTransform is set.
					if(prefabScale != Vector3.zero){
						unityGameObject.transform.localPosition = prefabPos;
						unityGameObject.transform.eulerAngles = prefabRotation;
						unityGameObject.transform.localScale = prefabScale;
					}
				
					if(onObjectChange != null) { onObjectChange(this, newGameObject); }
	            
					updateMeshManager(this);
					
					//Update all SubWindows that take Meshes
					for(int i = 0 ; i < SubWindows.Count; ++i){
						if(SubWindows[i] is cuiGameObjectWindow){
							(SubWindows[i] as cuiGameObjectWindow).updateMeshManager(this);
						}
					}
				}
				// The flag still has the value it had before the caller updates it, so only an
				// object this window instantiated goes back to the pool.
				if(selfInstantiatedObject && temp != null){
					cauGameObjectPool.DestroyThis(temp);
				}
			}
		}
		
		protected void showGameObject(bool show){
			// Renderers are collected lazily after the cache was dropped, which needs a non-null
			// object at that point.
			if(renderers == null){ renderers = unityGameObject.GetComponentsInChildren<Renderer>(); }
			for(int i = 0 ; i < renderers.Length; ++i){
				renderers[i].enabled = show;
			}
		}
		
		//Alignment
		public virtual Defines.AlignmentHorizontal AlignHorz{
			get{
				return alignHorz;
			}set{
				// Listeners receive both axes and are called only on an actual change; AlignVert
				// behaves the same way.
				if(value != alignHorz){
					alignHorz = value;
					if(onAlignmentChange != null){
						onAlignmentChange(alignHorz, alignVert);
					}
				}
			}
		}
		
		public virtual Defines.AlignmentVertical AlignVert{
			get{
				return alignVert;
			}set{
				if(value != alignVert){
					alignVert = value;
					if(onAlignmentChange != null){
						onAlignmentChange(alignHorz, alignVert);
					}
				}
			}
		}
		
		Defines.AlignmentDelegate onAlignmentChange;
		/// <summary>
		/// Same compare-and-swap subscription loop as OnObjectChange.
		/// </summary>
		public event Defines.AlignmentDelegate OnAlignmentChange{
			add{
				Defines.AlignmentDelegate oldDel = onAlignmentChange;
				Defines.AlignmentDelegate assumedValue;
				do{
					assumedValue = oldDel;
					oldDel = System.Threading.Interlocked.CompareExchange<Defines.AlignmentDelegate>(ref onAlignmentChange, (Defines.AlignmentDelegate)System.Delegate.Combine(assumedValue, value), oldDel);
				}while(oldDel != assumedValue);	
			}remove{
				Defines.AlignmentDelegate oldDel = onAlignmentChange;
				Defines.AlignmentDelegate assumedValue;
				do{
					assumedValue = oldDel;
					oldDel = System.Threading.Interlocked.CompareExchange<Defines.AlignmentDelegate>(ref onAlignmentChange, (Defines.AlignmentDelegate)System.Delegate.Remove(assumedValue, value), oldDel);
				}while(oldDel != assumedValue);	
			}
		}
		
		//Comp Z
		public virtual bool CompressZAxis{
			get{
				return compressZAxis;
			}set{
				// OnCompressZChange fires only when the value actually changes.
				if(compressZAxis != value){
					compressZAxis = value;
					if(onCompressZChange != null){ onCompressZChange(this); }
				}
			}
		}
		
		Defines.BasicWindowDelegate onCompressZChange;
		public event Defines.BasicWindowDelegate OnCompressZChange{
			add{
				Defines.BasicWindowDelegate oldDel = onCompressZChange;
				Defines.BasicWindowDelegate assumedValue;
				do{
					assumedValue = oldDel;
					oldDel = System.Threading.Interlocked.CompareExchange<Defines.BasicWindowDelegate>(ref onCompressZChange, (Defines.BasicWindowDelegate)System.Delegate.Combine(assumedValue, value), oldDel);
				}while(oldDel != assumedValue);	
			}remove{
				Defines.BasicWindowDelegate oldDel = onCompressZChange;
				Defines.BasicWindowDelegate assumedValue;
				do{
					assumedValue = oldDel;
					oldDel = System.Threading.Interlocked.CompareExchange<Defines.BasicWindowDelegate>(ref onCompressZChange, (Defines.BasicWindowDelegate)System.Delegate.Remove(assumedValue, value), oldDel);
				}while(oldDel != assumedValue);	
			}
		}
		
		public override bool isBackground (cuiWindow window){
			bool doesOwn = base.isBackground(window);
			
			// Any cuiMeshWindow is reported as background whatever the base decides; other windows
			// get the base answer.
			if(window is cuiMeshWindow){
				doesOwn = true;
			}
			
			return doesOwn;
		}
		
		/// <summary>
		/// The prefab path is not written here; the base class writes it as ResourcePath when it is
		/// non-empty.
		/// </summary>
		public override List<cuiAttributePair> getWindowDataAttributes(){
			List<cuiAttributePair> attrs = base.getWindowDataAttributes();
			
			attrs.Add(Castle.cuiFactory.makeAlignHorizontalAttr(AlignHorz.ToString()));
			attrs.Add(Castle.cuiFactory.makeAlignVerticalAttr(AlignVert.ToString()));
			attrs.Add(new Castle.cuiAttributePair("CompressZ", CompressZAxis.ToString()));

			// EnablePrefabTransform is written before the three vectors, so on reload the flag is
			// already set when the vector setters run and each one reaches the live object; when
			// it is false they are only stored.
			attrs.Add(new Castle.cuiAttributePair("EnablePrefabTransform", EnablePrefabTransform.ToString()));
			// Components are joined with commas using invariant float formatting, e.g.
			// "0.5,-0.5,0". They are read back by parseUnityVector3.
			attrs.Add(new Castle.cuiAttributePair("PrefabPos", PrefabPos.x.ToString(CultureInfo.InvariantCulture) + "," + PrefabPos.y.ToString(CultureInfo.InvariantCulture) + "," + PrefabPos.z.ToString(CultureInfo.InvariantCulture)));
			attrs.Add(new Castle.cuiAttributePair("PrefabRotation", PrefabRotation.x.ToString(CultureInfo.InvariantCulture) + "," + PrefabRotation.y.ToString(CultureInfo.InvariantCulture) + "," + PrefabRotation.z.ToString(CultureInfo.InvariantCulture)));
			attrs.Add(new Castle.cuiAttributePair("PrefabScale", PrefabScale.x.ToString(CultureInfo.InvariantCulture) + "," + PrefabScale.y.ToString(CultureInfo.InvariantCulture) + "," + PrefabScale.z.ToString(CultureInfo.InvariantCulture)));
			
			return attrs;
		}
		
		public override void setWindowDataAttributes(List<cuiAttributePair> attributes){
			// The base pass runs over the same list first and handles ResourcePath, so any prefab
			// is loaded before the prefab values below are assigned.
			base.setWindowDataAttributes (attributes);
			
			cuiAttributePair tuple = null;
			for(int i = 0; i < attributes.Count; ++i){
				tuple = attributes[i];
				
				string val = tuple.value;
				switch(tuple.Key){
				
					case "PrefabPath":
						PrefabPath = val;
						break;
					
					case "AlignHorz":
						// Enum names are matched ignoring case; unknown names throw, as does
						// bool.Parse on non-boolean text.
						AlignHorz = (Castle.Defines.AlignmentHorizontal)System.Enum.Parse(typeof(Castle.Defines.AlignmentHorizontal), val, true);
						break;
						
					case "AlignVert":
						AlignVert = (Castle.Defines.AlignmentVertical)System.Enum.Parse(typeof(Castle.Defines.AlignmentVertical), val, true);
						break;
						
					case "CompressZ":
						CompressZAxis = bool.Parse(val);
						break;
						
					case "PrefabPos":
						PrefabPos = Castle.cuiFactory.parseUnityVector3(val);
						break;
						
					case "PrefabRotation":
						PrefabRotation = Castle.cuiFactory.parseUnityVector3(val);
						break;
						
					case "PrefabScale":
						PrefabScale = Castle.cuiFactory.parseUnityVector3(val);
						break;
						
					case "EnablePrefabTransform":
						EnablePrefabTransform = bool.Parse(val);
						break;
						
					default:
						break;
				}
			}
			
		}

	}
}
