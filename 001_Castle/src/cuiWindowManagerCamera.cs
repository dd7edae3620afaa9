using System;
using System.Collections.Generic;
using Castle.Units;
using UnityEngine;

namespace Castle
{
	/// <summary>
	/// One orthographic camera of the 3D window manager. It sees one castle layer and renders the
	/// run of windows (in draw order) that the manager gives it. The view spans one unit high; x is
	/// scaled by the aspect ratio (see cuiWindowAnchor_Unity3DOrtho.PointTo3D).
	/// </summary>
	public class cuiWindowManagerCamera : IDisposable
	{
		public GameObject guiCamera;
		private Camera camera;
		private cuiWindowManager_Unity3DOrtho windowManager;
		private cuiWindowLayer castleLayer;
		private LinkedList<cuiWindow> windows = new LinkedList<cuiWindow>();
		private const float CAMERA_DISTANCE = 10f;

		public cuiWindowManagerCamera(GameObject home, cuiWindowManager_Unity3DOrtho windowManager, cuiWindowLayer layer)
		{
			this.windowManager = windowManager;
			castleLayer = layer != null ? layer : cuiLayerManager.DefaultLayer;
			guiCamera = new GameObject("Castle.Camera.Layer" + castleLayer.Layer);
			if (home != null)
			{
				guiCamera.transform.parent = home.transform;
			}
			guiCamera.layer = castleLayer.Layer;
			camera = guiCamera.AddComponent<Camera>();
			camera.orthographic = true;
			camera.orthographicSize = 0.5f;
			camera.clearFlags = CameraClearFlags.Depth;
			camera.cullingMask = castleLayer.LayerCullingMask;
			camera.nearClipPlane = 0.01f;
			camera.farClipPlane = 2f * CAMERA_DISTANCE;
			guiCamera.transform.localPosition = new UnityEngine.Vector3(0f, 0f, -CAMERA_DISTANCE);
		}

		public cuiWindowLayer CastleLayer
		{
			get { return castleLayer; }
		}

		public bool Enable
		{
			get { return camera != null && camera.enabled; }
			set { if (camera != null) camera.enabled = value; }
		}

		public float Depth
		{
			get { return camera != null ? camera.depth : 0f; }
			set { if (camera != null) camera.depth = value; }
		}

		/// <summary>
		/// The windows this camera renders, in draw order: their anchors move to this camera's layer.
		/// </summary>
		public void setOrdererWindowList(LinkedList<cuiWindow> orderedWindows)
		{
			windows = orderedWindows != null ? orderedWindows : new LinkedList<cuiWindow>();
			for (LinkedListNode<cuiWindow> node = windows.First; node != null; node = node.Next)
			{
				cuiAnchoredWindow anchored = node.Value as cuiAnchoredWindow;
				if (anchored != null && anchored.Anchor != null)
				{
					anchored.Anchor.WindowManagerCamera = this;
					anchored.Anchor.Layer = castleLayer.Layer;
				}
			}
		}

		public LinkedList<cuiWindow> Windows
		{
			get { return windows; }
		}

		/// <summary>
		/// Centres the camera on the viewport's CastleSpaceCenter, zoomed by its ZoomFactor.
		/// </summary>
		public void updateCameraPosition(cuiViewport viewport)
		{
			if (camera == null || viewport == null) return;
			Vector2i screen = viewport.ScreenSize;
			Vector2f resolution = viewport.ResolutionF;
			float aspect = resolution.y != 0f ? resolution.x / resolution.y : 1f;
			float x = 0f;
			float y = 0f;
			if (screen.x != 0 && screen.y != 0)
			{
				Vector2i center = viewport.CastleSpaceCenter;
				x = ((float)center.x / screen.x - 0.5f) * aspect;
				y = (float)(screen.y - center.y) / screen.y - 0.5f;
			}
			guiCamera.transform.localPosition = new UnityEngine.Vector3(x, y, -CAMERA_DISTANCE);
			camera.orthographicSize = 0.5f / (viewport.ZoomFactor != 0f ? viewport.ZoomFactor : 1f);
		}

		/// <summary>
		/// Removes the camera and gives its layer back.
		/// </summary>
		public void Dispose()
		{
			if (guiCamera != null)
			{
				UnityEngine.Object.Destroy(guiCamera);
				guiCamera = null;
				camera = null;
			}
			if (castleLayer != cuiLayerManager.DefaultLayer)
			{
				cuiLayerManager.DepositCastleLayer(castleLayer);
			}
			windows = new LinkedList<cuiWindow>();
		}
	}
}
