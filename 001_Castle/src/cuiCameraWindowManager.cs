/*
 * Unity component that tracks the camera windows attached to one camera. It enables that camera
 * only while at least one of them is shown and has a window manager, and it drives a
 * MeshWindowManager that creates and destroys mesh windows for them. Windows added before Start
 * wait in the list and get mesh windows once Start builds the manager; windows added later get
 * them at once. Every add and remove also updates a static list shared by all instances.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Castle
{
	//UnityExclusive
	//This class manages the Camera Windows
    public class cuiCameraWindowManager : cuiMeshWindowParent_UnityMono
	{
		#region ATTRIBUTES
		private List<cuiCameraWindow> cameraWindows = new List<cuiCameraWindow>();
		/// <summary>
		/// Shared by every manager instance; entries leave it only through RemoveCameraWindow,
		/// which OnDestroy calls for each of this instance's windows.
		/// </summary>
		public static List<cuiCameraWindow> AllCameraWindows = new List<cuiCameraWindow>();
		private Camera _cam;
		private bool started;
		private bool showCam;
		private MeshWindowManager meshWindowManager;
		#endregion
		#region PROPERTIES
		private Camera cam
		{
			get
			{
				try
				{
					if(_cam==null)
					{
						_cam = GetComponent<Camera>();
					}
					return _cam;
				}
				catch(MissingReferenceException)
				{
					return null;
				}
			}
			set
			{
				_cam = value;
			}
		}
		#endregion
		public cuiCameraWindowManager()
		{
		}
		#region EVENTS
		public void Start()
		{
			// Start runs its setup once. Windows added before it get their mesh windows here, since
			// meshWindowManager is still null then.
			if(started)
				return;
			started=true;
			cam = GetComponent<Camera> ();
            meshWindowManager = new MeshWindowManager(gameObject, cam);
            for (int ii = 0; ii < cameraWindows.Count; ii++)
            {
                meshWindowManager.createMeshWindowsFor(cameraWindows[ii]);
            }
		}

		public void Update()
		{
		}
		private void OnDestroy()
		{
            // Walks backwards because RemoveCameraWindow deletes from this same list.
            for (int ii = cameraWindows.Count - 1; ii >= 0; ii--)
			{
				RemoveCameraWindow(cameraWindows[ii]);
			}
        }

        #endregion

        #region EVENT HANDLERS
        public void AddCameraWindow(cuiCameraWindow window)
		{
			cameraWindows.Add (window);
			AllCameraWindows.Add (window);
			window.onWindowShowEvent += CameraUpdateWindowShow;
			// Re-evaluates the camera state at once, since the new window may already be shown.
			CameraUpdateWindowShow(window,window.Show);
            if(meshWindowManager!=null)
            {
                meshWindowManager.createMeshWindowsFor(window);
            }
			
		}
		public void RemoveCameraWindow(cuiCameraWindow window)
		{
			cameraWindows.Remove(window);
			AllCameraWindows.Remove (window);
			window.onWindowShowEvent -= CameraUpdateWindowShow;
            if (meshWindowManager != null)
            {
                meshWindowManager.destroyMeshWindowsFor(window);
            }
        }

		private void CameraUpdateWindowShow(cuiWindow sender,bool show)
		{
			showCam = false;
            cuiWindow meshWindowOwner = null;
            for (int ii=0;ii<cameraWindows.Count;ii++)
			{
				// The first window that is shown and has a window manager decides: the camera is
				// enabled and that window becomes the mesh owner. If none qualifies, the camera is
				// disabled and the previous owner is left in place.
				if(cameraWindows[ii].WindowShow && cameraWindows[ii].WindowManager!=null)
				{
					showCam=true;
                    meshWindowOwner = cameraWindows[ii];
                    break;
				}
			}
			
			if(cam!=null)
			{
				cam.enabled = showCam;
			}

            if(meshWindowManager!=null && meshWindowOwner != null)
            {
                meshWindowManager.setOwner(meshWindowOwner);
            }
        }
        #endregion
        public MeshWindowManager MeshWindowManager
        {
            get 
            {
                return meshWindowManager;
            }
        }
    }
}
