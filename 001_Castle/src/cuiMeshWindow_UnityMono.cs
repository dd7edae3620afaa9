/*
 * Ties a Unity mesh renderer and collider to Castle windows, keeping one iMeshWindow for each
 * parent cuiWindow in the Windows dictionary. getWindowForParent creates these windows lazily
 * through initWindow and registers the same parent chain for each child component in children.
 * Every frame, Update projects the mesh's bounds centre (or the transform position) through Camera
 * and stores the result, converted to Castle space, as each window's ScreenPos. Show events from
 * the windows switch the renderers and collider on or off, and containsScreenPos answers hit tests
 * by casting a ray from Camera against Collider.
 */
using Castle.Generics;
using Castle.Units;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Castle
{
	public class cuiMeshWindow_UnityMono : MonoBehaviour
	{
		public MeshRenderer WindowMesh;
		public MeshRenderer[] WindowMesh_Secondary;
		public Collider Collider;
		public cuiWindow Owner;
		/// <summary>
		/// When true, every renderer toggle also switches all MeshRenderers under this GameObject,
		/// including its own.
		/// </summary>
		public bool GroupAllChildren = false;

		public List<cuiMeshWindow_UnityMono> children = new List<cuiMeshWindow_UnityMono>();

		protected Dictionary<cuiWindow, iMeshWindow> Windows = new Dictionary<cuiWindow, iMeshWindow> ();
		/// <summary>
		/// Guards start so it runs once, whether Unity calls Start first or the Camera setter does.
		/// </summary>
		private bool started = false;



		public void Start()
		{
			if (started) {
				return;
			}
			started = true;

			start ();
		}

		/// <summary>
		/// Fills WindowMesh from this GameObject, and Collider from the mesh's GameObject, only
		/// when they are still unset.
		/// </summary>
		protected virtual void start()
		{
			if (WindowMesh == null) {
				WindowMesh = gameObject.GetComponent<MeshRenderer>();
			}
			
			if (Collider == null && WindowMesh != null) {
				Collider = WindowMesh.GetComponent<Collider>();
			}
		}

		protected virtual iMeshWindow initWindow()
		{
			cuiMeshWindow returnMe = cuiMeshWindow.makeMeshWindow(null, name, this) as cuiMeshWindow;
			if (returnMe != null) {
				// Removing the handler before adding it keeps HandleOnWindowShowEvent attached at
				// most once to this window.
				returnMe.onWindowShowEvent -= HandleOnWindowShowEvent;
				returnMe.Pos = new Castle.Units.Vector2i(0,0);
				returnMe.RelativePos = new Castle.Units.Vector2f(1,1);

				returnMe.onWindowShowEvent += HandleOnWindowShowEvent;
				updateWindowPose ();
			}
			return returnMe;
		}

		protected virtual void HandleOnWindowShowEvent (cuiWindow sender, bool show)
		{
			// Reacts only when getPathToParent(Owner) returns a non-empty path; otherwise the
			// renderers and collider are left as they are.
			if (sender.getPathToParent(Owner) != string.Empty) {
				toggleCollider(show);
				toggleRenderer(WindowMesh, show);
				toggleRenderer(WindowMesh_Secondary, show);

				// Hidden windows skip the pose update; on show, ScreenPos is refreshed at once
				// rather than at the next Update.
				if (show) {
					updateWindowPose ();
				}
			}
		}

		protected virtual void toggleCollider(bool enabled)
		{
			if (Collider != null) {
				Collider.enabled = enabled;
			}
		}

		protected void toggleRenderer(MeshRenderer renderer, bool enabled)
		{
			if (renderer != null) {
				renderer.enabled = enabled;
			}

			// this != null uses Unity's destroyed-object check, so a destroyed component skips the
			// child sweep. The sweep runs on every call, so the array overload repeats it once per
			// element.
			if (GroupAllChildren && this != null && gameObject != null) {
				MeshRenderer[] list = gameObject.GetComponentsInChildren<MeshRenderer>();
				foreach (MeshRenderer mesh in list) {
					mesh.enabled = enabled;
				}
			}
		}
		protected void toggleRenderer(MeshRenderer[] list, bool enabled)
		{
			if (list != null) {
				for(int i = 0; i < list.Length; ++i) {
					toggleRenderer(list[i],enabled);
				}
			}
		}

		public void Update()
		{
			updateWindowPose ();
		}

		public void updateWindowPose()
		{
			List<iMeshWindow> windows = Windows.Values.ToList();
			for (int i = 0; i < windows.Count; ++i) {
				cuiWindow win = windows[i] as cuiWindow;
				// Nothing is set until a Camera is assigned and the window has a manager with a
				// viewport.
				if (Camera != null && win != null && win.WindowManager != null && win.WindowManager.Viewport != null) {
					Vector3 spot;
					if (WindowMesh != null) {
						spot = this.Camera.WorldToScreenPoint(WindowMesh.bounds.center);
					} else {
						spot = this.Camera.WorldToScreenPoint(transform.position);
					}
					// WorldToScreenPoint gives Unity screen pixels, which the viewport converts to
					// Castle space; the depth value z is dropped.
					win.ScreenPos = win.WindowManager.Viewport.transformUnityInputToCastleSpace (new Vector2i (spot.x, spot.y));
				}
			}
		}

		public void updateWindowShow()
		{
			List<iMeshWindow> windows = Windows.Values.ToList();
			for (int i = 0; i < windows.Count; ++i) {
				cuiWindow win = windows[i] as cuiWindow;
				// Replays each window's current WindowShow state through the same handler the show
				// event uses.
				HandleOnWindowShowEvent(win,win.WindowShow);
			}
		}


		public virtual bool containsScreenPos(Vector2i point, cuiWindow parent)
		{
			// parent must already have a window from getWindowForParent, because the dictionary
			// indexer throws for an unknown key.
			cuiWindow win = Windows [parent] as cuiWindow;
			if (win != null && win.WindowManager != null && win.WindowManager.Viewport != null && Collider != null && Camera != null) {
				//adapt the incoming screen coord into the defined space
				Vector2i castlePoint = win.WindowManager.Viewport.transformCastleSpaceToUnityInput (point);

				Vector3 pt = new Vector3 (castlePoint.x, castlePoint.y, 0);
				// Camera.rect is in normalized viewport units, so the point is divided by the
				// screen size. On a 1920x1080 screen, (960,540) becomes (0.5,0.5), which lies
				// inside a full-screen rect.
				Vector3 pt2 = new Vector3 (pt.x / win.WindowManager.Viewport.ScreenSize.x, pt.y / win.WindowManager.Viewport.ScreenSize.y, 0);
				if (Camera.rect.Contains (pt2)) {
					Ray checkPtCast = Camera.ScreenPointToRay (pt);
					RaycastHit hit;
					// Only this component's Collider is tested, up to 1000 world units along the
					// ray.
					if (Collider.Raycast (checkPtCast, out hit, 1000)) {
						return true;
					}
				}
			}

			return false;
		}


		public UnityEngine.Camera Camera {
			get {
				return camera;
			}
			set {
				// Start runs first so WindowMesh and Collider are resolved before the pose update
				// that follows.
				Start ();
				camera = value;
				updateWindowPose ();
			}
		}
		protected Camera camera;


		public iMeshWindow getWindowForParent(cuiWindow parent)
		{
			if (parent != null) {
				iMeshWindow returnMe = null;
				if (Windows.TryGetValue (parent, out returnMe)) {
					// An existing window is re-parented when its stored Parent differs from the
					// key it is filed under.
					if (returnMe.Parent != parent) {
						returnMe.Parent = parent;
					}
				} else {
					returnMe = initWindow ();
					returnMe.Parent = parent;
					Windows [parent] = returnMe;
				}

				// Each child component gets a window whose parent is the window just found or
				// made, so the component hierarchy is mirrored as nested windows.
				for (int i = 0; i < children.Count; ++i) {
					children[i].getWindowForParent(returnMe as cuiWindow);
				}

				return returnMe;
			}
			return null;
		}

		public void removeWindowForParent(cuiWindow parent)
		{
			if (parent != null) {
				iMeshWindow win = null;
				if (Windows.TryGetValue (parent, out win)) {
					win.destroy();
				}
				// Remove runs even when no window was found; for a missing key it does nothing.
				Windows.Remove (parent);
			}
		}
		
		/// <summary>
		/// Walks up the transform ancestors, starting at the direct parent, and returns the first
		/// one that carries this component. finalPossibleParent is itself checked, but the walk
		/// stops there; when it is null, the walk ends at the root. With A &gt; B &gt; C, this
		/// component on C and finalPossibleParent B, only B is checked.
		/// </summary>
		public cuiMeshWindow_UnityMono findParentMeshWindow_UnityMono(GameObject finalPossibleParent = null)
		{
			GameObject check = null;
			if (gameObject.transform.parent != null) {
				check = gameObject.transform.parent.gameObject;
			}
			
			while(check != null) {
				
				cuiMeshWindow_UnityMono window = check.GetComponent<cuiMeshWindow_UnityMono>();
				if (window != null) {
					return window;
				}
				
				if (finalPossibleParent == null || (finalPossibleParent != null && check != finalPossibleParent)) {
					if(check.transform.parent != null) {
						check = check.transform.parent.gameObject;
						continue;
					}
				}

				check = null;
				
			}
			
			return null;
		}

	}
}
