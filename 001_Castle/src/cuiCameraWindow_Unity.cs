using UnityEngine;

namespace Castle
{
	/// <summary>
	/// Camera window with an engine camera (which the orthographic variant renders into the
	/// window). Setting another camera fires onCameraChange.
	/// </summary>
	public class cuiCameraWindow_Unity : cuiCameraWindow
	{
		protected UnityEngine.Camera camera;

		protected cuiCameraWindow_Unity(cuiWindow parent, UnityEngine.Camera camera, string name) : base(parent, name)
		{
			this.camera = camera;
			if (camera != null) cameraName = camera.name;
		}

		public static cuiCameraWindow_Unity makeCameraWindow_Unity(cuiWindow parent, UnityEngine.Camera camera, string name = "")
		{
			return new cuiCameraWindow_Unity(parent, camera, name);
		}

		/// <summary>
		/// The engine camera (a UnityEngine.Camera), or null.
		/// </summary>
		public override object Camera
		{
			get { return camera; }
			set
			{
				UnityEngine.Camera newCamera = value as UnityEngine.Camera;
				if (newCamera != camera)
				{
					camera = newCamera;
					if (camera != null) cameraName = camera.name;
					distributeOnCameraChange();
					changeAll();
				}
			}
		}

		/// <summary>
		/// The camera draws into the window's screen rectangle (engine pixels, origin bottom left).
		/// </summary>
		protected override void updatePixelRect()
		{
			if (camera == null || WindowManager == null) return;
			cuiViewport viewport = WindowManager.getViewport();
			Castle.Units.Vector2i bottomLeft = viewport.transformCastleSpaceToUnityInput(new Castle.Units.Vector2i(ScreenPos.x, ScreenPos.y + Size.y));
			Castle.Units.Vector2i topRight = viewport.transformCastleSpaceToUnityInput(new Castle.Units.Vector2i(ScreenPos.x + Size.x, ScreenPos.y));
			camera.pixelRect = new Rect(bottomLeft.x, bottomLeft.y, topRight.x - bottomLeft.x, topRight.y - bottomLeft.y);
		}

		protected override bool updateWindowPos()
		{
			bool changed = base.updateWindowPos();
			updatePixelRect();
			return changed;
		}

		protected override bool updateWindowSize()
		{
			bool changed = base.updateWindowSize();
			updatePixelRect();
			return changed;
		}

		/// <summary>
		/// The camera draws only while the window shows.
		/// </summary>
		protected override void updateShow()
		{
			if (camera != null) camera.enabled = WindowShow;
		}

		/// <summary>
		/// Looks the camera up by name among the engine's cameras.
		/// </summary>
		public override void setCamera(string cameraName)
		{
			base.setCamera(cameraName);
			if (string.IsNullOrEmpty(cameraName)) return;
			foreach (UnityEngine.Camera c in UnityEngine.Camera.allCameras)
			{
				if (c.name == cameraName)
				{
					Camera = c;
					return;
				}
			}
		}

		public override System.Type getUnityType()
		{
			return typeof(cuiCameraWindow);
		}
	}
}
