/*
 * Base orthographic anchor that links a window to its scene objects and keeps anchors in a
 * parent–child tree. Parent transform, layer, render queue and active state are pushed from an
 * anchor down to its sub-anchors. Window callbacks for position, rotation, size, resolution and
 * depth set a pose flag and ask the window manager for an update. update() then applies pending
 * show changes, updates the children, and recomputes position and size once. Screen pixels are
 * mapped to a plane of height 1 centred on the origin, and back.
 */
using System.Collections.Generic;
using UnityEngine;
using Castle;
using Castle.Units;
using Application = UnityEngine.Application;

namespace Castle
{
	public class cuiWindowAnchor_Unity3DOrtho : cuiWindowAnchor
	{
		/// <summary>
		/// Transform the anchor's objects hang under. It is set by setParentTransform, which falls
		/// back to the GUI camera or the manager's GuiHome.
		/// </summary>
		protected Transform ParentTransform;
		protected cuiWindowManager cache_windowManager;

		private bool renderEnabled = true;
		
		private cuiWindowManagerCamera _WMCamera;
		

		/// <summary>
		/// Stays -1 until the constructor copies the default layer.
		/// </summary>
		protected int CastleLayer = -1;

        protected cuiAnchoredWindow anchoredWindow;



        private int castleCameraLayer;
		private float depth;

		protected bool useRenderQueueOverride;
		protected int renderQueueOverride;

		/// <summary>
		/// Child anchors. Every propagating method here walks this list from First through Next. An
		/// anchor leaves its previous parent's list before it is added here; see addSubAnchor.
		/// </summary>
		protected LinkedList<cuiWindowAnchor> subAnchor = new LinkedList<cuiWindowAnchor> ();

		protected cuiWindowAnchor parent;

		/// <summary>
		/// Starts true so the first update positions and sizes the anchor.
		/// </summary>
		private bool runUpdatePose = true;


		/// <summary>
		/// Starts true so the first update applies the window's show state.
		/// </summary>
		private bool updateShow = true;


        /// <summary>
        /// Setting Target attaches this anchor to the parent window's anchor and requests a pose
        /// update. Setting UpdateShow makes the first update apply visibility.
        /// </summary>
        public cuiWindowAnchor_Unity3DOrtho(cuiAnchoredWindow target) {
            
			Target = target;
			CastleLayer = cuiLayerManager.DefaultLayer.Layer;
			UpdateShow = true;
		}

		/// <summary>
		/// Chooses the first one available of the given transform, the GUI camera's transform and
		/// the manager's GuiHome transform. If none is available, the current one is kept. The
		/// result is passed down to every sub-anchor.
		/// </summary>
		public virtual void setParentTransform (Transform transform)
		{
			if (transform != null) {
				ParentTransform = transform;
			} else if (WindowManagerCamera != null && WindowManagerCamera.guiCamera != null) {
				ParentTransform = WindowManagerCamera.guiCamera.transform;
			} else if (WindowManager != null) {
				ParentTransform = WindowManager.GuiHome.transform;
			}
		
			for (LinkedListNode<cuiWindowAnchor> node = subAnchor.First; node != null; node = node.Next) {
				node.Value.setParentTransform (ParentTransform);
			}
		}
	
		/// <summary>
		/// Detaches the anchor from any former parent first so it is listed under one parent only,
		/// then gives it this anchor's parent transform.
		/// </summary>
		public virtual void addSubAnchor (cuiWindowAnchor anchor)
		{
			if (anchor != null) {
				anchor.removeFromParentAnchor ();
				this.subAnchor.AddLast (anchor);
				anchor.setParentTransform (ParentTransform);
			}
		}

		/// <summary>
		/// Removes only anchors whose Parent is this one. Passing null to setParentTransform makes
		/// the child fall back to the camera or manager transform.
		/// </summary>
		public virtual void removeSubAnchor (cuiWindowAnchor anchor)
		{
			if (anchor != null && anchor.Parent == this) {
				this.subAnchor.Remove (anchor);
				anchor.setParentTransform (null);
			}
		}

		public virtual void removeFromParentAnchor ()
		{
			if (this.Parent != null) {
				this.Parent.removeSubAnchor (this);
			}
			parent = null;

		}
	
		public LinkedList<cuiWindowAnchor> getSubAnchor ()
		{
			return this.subAnchor;
		}

		
		/// <summary>
		/// Detaches first. _destroyAnchor then runs on the next OnUpdateOnce when a manager exists
		/// and is not inside its update loop. Otherwise, including when no manager is found, it
		/// runs right away.
		/// </summary>
		public void destroyAnchor ()
		{
			removeFromParentAnchor ();
			if (WindowManager != null && !WindowManager.isInUpdateLoop ()) {
				WindowManager.OnUpdateOnce += _destroyAnchor;
			} else if (WindowManager == null && cuiWindowManager_Unity.get () != null && !cuiWindowManager_Unity.get ().isInUpdateLoop ()) {
				cuiWindowManager_Unity.get ().OnUpdateOnce += _destroyAnchor;
			} else {
				_destroyAnchor ();
			}
		}

		protected virtual void _destroyAnchor ()
		{

		}
		
		protected bool RenderEnable {
			get {
				return renderEnabled;
			}
		}
	

		/// <summary>
		/// Clears the show flag, then returns early when the render state already equals
		/// parentActive and the window is shown and active. Otherwise the anchor renders only if
		/// its parent is active and its own window is shown, and that result goes to the children.
		/// A false from a hidden parent disables the whole subtree, even where child windows are
		/// shown.
		/// </summary>
		public void updateWindowActiveRec (bool parentActive)
		{
			UpdateShow = false;
			
			if ((renderEnabled == parentActive && this.anchoredWindow.WindowShow && this.isAnchorActive ())) {
				return;
			} else {
				renderEnabled = parentActive && anchoredWindow.WindowShow;
				setAnchorActive (renderEnabled);

				for (LinkedListNode<cuiWindowAnchor> node = subAnchor.First; node != null; node = node.Next) {
					node.Value.updateWindowActiveRec (renderEnabled);
				}
			}

		}

		protected virtual void setAnchorActive (bool enabled)
		{
		
		}

		protected virtual bool isAnchorActive ()
		{
			return false;
		}

		public void handleResolutionChange (Vector2i resolution)
		{
			onResolutionChange (resolution);
			for (LinkedListNode<cuiWindowAnchor> node = subAnchor.First; node != null; node = node.Next) {
				node.Value.handleResolutionChange (resolution);
			}

		}

		protected virtual void onResolutionChange (Vector2i resolution)
		{
			RunUpdatePose ();
		}

		
		public void PosChange (cuiWindow sender)
		{
			onPosChange (sender);
		}

		protected void onPosChange (cuiWindow sender)
		{
			RunUpdatePose ();
		}
		
		public void RotChange (cuiWindow sender)
		{
			onRotChange (sender);
		}
		
		protected virtual void onRotChange (cuiWindow sender)
		{
			RunUpdatePose ();
		}
		
		public void ParentChange (cuiWindow sender)
		{
			onParentChange (sender);
		}

		/// <summary>
		/// With a parent window, the anchor attaches to that window's anchor and refreshes pose and
		/// visibility. Without one, the detach runs now if there is no manager or the manager is
		/// mid-update, and is deferred to OnUpdateOnce otherwise.
		/// </summary>
		protected virtual void onParentChange (cuiWindow sender)
		{
			if (anchoredWindow.Parent != null) {
				Parent = anchoredWindow.Parent.Anchor;
				RunUpdatePose (); 
				UpdateShow = true;
			} else if (WindowManager == null || WindowManager.isInUpdateLoop ()) {
				nullParent ();
			} else {
				WindowManager.OnUpdateOnce += nullParent;
			}

			
		}

		/// <summary>
		/// Re-reads the parent when it runs, because a deferred call may find the window reparented
		/// again. In that case it only refreshes visibility from the new parent's show state.
		/// </summary>
		protected void nullParent ()
		{
			
			if (anchoredWindow.Parent == null) {
				Parent = null;
				updateWindowActiveRec (anchoredWindow.WindowShow);
			} else {
				updateWindowActiveRec (anchoredWindow.Parent.WindowShow);
			}
			
		}
		
		public void DepthChange (cuiWindow sender)
		{
			onDepthChange (sender);
		}

		/// <summary>
		/// A higher window order gives a lower depth: order 5 yields -5, which GeoLocalZ scales by
		/// CastleDepthIncrement.
		/// </summary>
		protected virtual void onDepthChange (cuiWindow sender)
		{
			Depth = -1f * sender.WindowOrder;
		}

		/// <summary>
		/// Applies only outside play mode. The queue is 3000 plus the window order, so order 4
		/// gives 3004.
		/// </summary>
		protected virtual void refreshRenderQueue ()
		{

			if (Target != null && !Application.isPlaying) {
				setRenderQueue (3000 + this.Target.getWindow ().WindowOrder);
			}
		}
		
		public void WindowManagerChange (cuiManagedObject sender)
		{
			onWindowManagerChange (sender);
		}

		/// <summary>
		/// Without a target, only the show flag is set. With one, the manager is re-read and both
		/// pose and visibility are refreshed.
		/// </summary>
		protected virtual void onWindowManagerChange (cuiManagedObject sender)
		{
			if (anchoredWindow != null) {
				WindowManager = anchoredWindow.WindowManager;
				RunUpdatePose ();
                onShowChange(anchoredWindow.getWindow(), anchoredWindow.WindowShow);
            } else {
				UpdateShow = true;
			}

        }

        /// <summary>
        /// Visibility is applied first, then the children update, then this anchor's pose. The pose
        /// flag is cleared before updatePosition3D and updateSize run, so a request raised during
        /// them is kept for the next update.
        /// </summary>
        public virtual void update ()
		{

			if (UpdateShow) {
				updateWindowActiveRec (anchoredWindow.WindowShow);
			}

			for (LinkedListNode<cuiWindowAnchor> node = subAnchor.First; node != null; node = node.Next) {
				node.Value.update ();
			}
			
			if (runUpdatePose) {
				runUpdatePose = false;
				updatePosition3D ();
				updateSize ();
			}
		}
		
		/// <summary>
		/// Marks the pose dirty and asks the manager for an update, so update() runs to apply it.
		/// </summary>
		protected void RunUpdatePose ()
		{
			runUpdatePose = true;
            sendUpdateRequest();
		}

        protected void sendUpdateRequest() {
            if (anchoredWindow != null && anchoredWindow.WindowManager != null){
                anchoredWindow.WindowManager.UpdateRequest();
            }
        }

        protected virtual void updatePosition3D ()
		{
			
		}
		
		protected virtual void updateSize ()
		{
			
		}

        /// <summary>
        /// Corner 0 is the window's screen position; 1 adds the width, 2 adds width and height, and
        /// 3 adds the height. Any other value acts as 0. The point is converted with PointTo3D and
        /// given the anchor's depth as z.
        /// </summary>
        public Vector3 getCorner(int corner)
        {
            Vector2f ul = new Vector2f(anchoredWindow.getScreenPos());

            if (corner == 1 || corner == 2)
            {
                ul.x = ul.x + anchoredWindow.Size.x;
            }
            if (corner == 2 || corner == 3)
            {
                ul.y = ul.y + anchoredWindow.Size.y;
            }

            ul = PointTo3D(ul);

            return new Vector3(ul.x, ul.y, GeoLocalZ);


        }
		
		public void SizeChange (cuiWindow sender)
		{

			onSizeChange (sender);
			
		}

		protected virtual void onSizeChange (cuiWindow sender)
		{
			RunUpdatePose ();
		}
		
		public void NameChange (cuiManagedObject sender)
		{
			onNameChange (sender);
		}

		protected virtual void onNameChange (cuiManagedObject sender)
		{
		}

		public void ShowChange (cuiWindow sender, bool show)
		{
			onShowChange (sender, show);
		}

		protected virtual void onShowChange (cuiWindow sender, bool show)
		{
			UpdateShow = true;
		}

		/// <summary>
		/// Maps screen pixels to the ortho plane. x goes to [-0.5, 0.5] times the aspect ratio, and
		/// y is flipped to [-0.5, 0.5] with the top at +0.5. With ScreenSize and resolution
		/// 800x600, pixel (400, 150) gives x 0 and y (600-150)/600-0.5 = 0.25. Without a window
		/// manager, the point is returned as newly constructed.
		/// </summary>
		public Vector2f PointTo3D (Vector2f screenPoint)
		{
			Vector2f point = new Vector2f ();

			if (this.anchoredWindow != null && this.anchoredWindow.WindowManager != null) {
				cuiViewport viewport = this.anchoredWindow.WindowManager.getViewport ();
				point.x = ((float)screenPoint.x / viewport.ScreenSize.x - .5f) * (viewport.ResolutionF.x / viewport.ResolutionF.y);
                point.y = (viewport.ScreenSize.y - (float)screenPoint.y) / viewport.ScreenSize.y - .5f;
			}
			return point;
		}

		/// <summary>
		/// Inverse of PointTo3D. World (0, 0.25) on an 800x600 screen gives x 800*(0+0.5) = 400 and
		/// y -((0.25+0.5)*600-600) = 150.
		/// </summary>
		public Vector2f World3DToScreenPoint (Vector3 worldPoint)
		{

			Vector2f point = new Vector2f ();
			
			if (this.anchoredWindow != null && this.anchoredWindow.WindowManager != null) {

				cuiViewport viewport = this.anchoredWindow.WindowManager.getViewport ();
				Vector2i viewportSS = viewport.ScreenSize;

				point.x = viewportSS.x * (worldPoint.x / (viewport.ResolutionF.x / viewport.ResolutionF.y) + .5f);
                point.y = (worldPoint.y + .5f) * viewport.ScreenSize.y - viewport.ScreenSize.y;
                point.y *= -1; // inverse windows

            }
			return point;

		}

		
		public virtual GameObject WindowObject {
			
			get { return null; }
		}	

		protected virtual cuiWindowManager WindowManager {
			get {
				if (anchoredWindow != null) {
					return anchoredWindow.WindowManager;
				} else {
					return null;
				}
			}
			set {
				cache_windowManager = value;
			}
		}
		

		public cuiWindowManagerCamera WindowManagerCamera {
			get { return this._WMCamera; }
			set { this._WMCamera = value; this.applyWindowManagerCameraLayer(); }
		}
	
		
		/// <summary>
		/// Prefers the camera's layer and falls back to the manager's CASTLE_LAYER; with neither,
		/// the layer is left unchanged.
		/// </summary>
		protected void applyWindowManagerCameraLayer ()
		{
			if (WindowManagerCamera != null) {
				this.setLocalToCastleLayer (WindowManagerCamera.CastleLayer.Layer);
			} else if (WindowManager != null) {
				this.setLocalToCastleLayer (WindowManager.CASTLE_LAYER);
			}
		}

		protected virtual void setLocalToCastleLayer (int layer)
		{
			CastleLayer = layer;
		}

		
		/// <summary>
		/// Adopts the parent window's anchor as parent and the window's manager, then requests a
		/// pose update. A null target clears the manager.
		/// </summary>
		public cuiAnchoredWindow Target {
			get { return anchoredWindow; }
			set {
				anchoredWindow = value;

				if (anchoredWindow != null) {

					if (anchoredWindow.Parent != null) {
						Parent = anchoredWindow.Parent.Anchor;
					}

					WindowManager = anchoredWindow.WindowManager;
				} else {
					WindowManager = null;
				}
				RunUpdatePose ();
			}
		}

		/// <summary>
		/// Applies only a changed value. It is pushed to all sub-anchors before being applied
		/// locally and to the object depth.
		/// </summary>
		public int Layer {
			get { return this.castleCameraLayer; }
			set {
				if (this.castleCameraLayer != value) {
					this.castleCameraLayer = value;
					
					// propagating change throughout children
					for (LinkedListNode<cuiWindowAnchor> node = subAnchor.First; node != null; node = node.Next) {
						node.Value.Layer = value;
					}
					this.setLocalToCastleLayer (this.castleCameraLayer);
                    updateGameObjectDepth();
                }
			}
		}

		/// <summary>
		/// Also reapplies an unchanged value while a render queue override is active, so the
		/// override is refreshed.
		/// </summary>
		public virtual float Depth {
			get { return depth; }
			set {
				if (depth != value || useRenderQueueOverride) {
					depth = value;
					refreshRenderQueue ();
					RunUpdatePose ();
                    updateGameObjectDepth();
                }
            }
        }
	
		public void setRenderQueueOverride (bool set, int renderQueue)
		{
			useRenderQueueOverride = set;
			renderQueueOverride = renderQueue;
			applyRenderQueue ();
		}
		
		public int queueDepth {
			get;
			private set;
		}

		/// <summary>
		/// Applies the queue when it changed, or when an active override differs from the stored
		/// queue.
		/// </summary>
		protected void setRenderQueue (int renderQueue)
		{
			if (renderQueue != queueDepth || (useRenderQueueOverride && renderQueueOverride != queueDepth)) {
				this.queueDepth = renderQueue;
				applyRenderQueue ();
			}
		}
	
		public virtual void applyRenderQueue ()
		{
			for (LinkedListNode<cuiWindowAnchor> node = subAnchor.First; node != null; node = node.Next) {
				node.Value.applyRenderQueue ();
			}
		}

		protected virtual void updateGameObjectDepth ()
		{
		
		}

		/// <summary>
		/// z offset of the geometry. It is Depth times the CastleDepthIncrement of this anchor's
		/// manager, or else of the global Unity manager, or else 0. With depth -5 and an increment
		/// of 0.1, the offset is -0.5.
		/// </summary>
		protected virtual float GeoLocalZ {
			get {

				const float DEPTH_DEV = 0f;

				if (WindowManager != null) {
					return Depth * WindowManager.CastleDepthIncrement - DEPTH_DEV;
				} else if (cuiWindowManager_Unity.get () == null) {
					return DEPTH_DEV;
                }

                return Depth * cuiWindowManager_Unity.get().CastleDepthIncrement - DEPTH_DEV;
            }
        }



        /// <summary>
        /// addSubAnchor on the new parent calls removeFromParentAnchor, which clears parent, so the
        /// field must be assigned after that call.
        /// </summary>
        public cuiWindowAnchor Parent {
			get { return parent; }
			set {
				if (value != null) {
					value.addSubAnchor (this);
				} else {
					removeFromParentAnchor ();
				}
				parent = value;
			}
		}
		
		/// <summary>
		/// Asks the manager for an update only when the flag goes from false to true, so repeated
		/// sets while it is already true send no further requests.
		/// </summary>
		protected bool UpdateShow {
			get { return updateShow; }
			set {
				if (value && !updateShow && Target != null && Target.WindowManager != null)
					Target.WindowManager.UpdateRequest ();
				updateShow = value;
			}
		}
	}
}
