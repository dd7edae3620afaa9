/*
 * Declares a camera-name and field-of-view contract and a window base class that holds those
 * values and keeps an engine camera in step with the window. Static factories pick the concrete
 * subclass from Defines.UseCastleImpl. When a window manager is attached, the pose changes or
 * visibility flips, the class calls updatePixelRect and updateShow, which are virtual and empty
 * here. Outside the manager's update loop those calls are queued on OnUpdateOnce; inside the loop
 * they run at once. Camera name and FOV round-trip through the window data attributes.
 */
using System.Collections.Generic;
using Castle;
using Castle.Generics;
using Castle.Units;


/** This interface is used by cuiCameraWindow children.
  * It allows use to plug-in camera implementations like unity3d to castle.
*/
public interface cuiCameraWindowInteface{
   string CameraName {get;set;}
   float FOV {get;set;}
}
namespace Castle
{
    /// <summary>
    /// A window with a "viewport" in which it renders a camera/view of another window's output
    /// First implementation is Unity3D which maps a camera onto a viewport rectangle on the screen
    /// changing the target and resolution of the camera
    /// </summary>
    public class cuiCameraWindow : cuiWindow,cuiCameraWindowInteface{

        #region Factory Methods
        /// <summary>
        /// With the UNITY3D implementation selected this returns the orthographic subclass, and
        /// every other setting falls through to cuiCameraWindow_Unity. No camera is passed, so the
        /// subclass receives null.
        /// </summary>
        public static cuiCameraWindow makeCameraWindow(cuiWindow parent,string name=""){
            if(Defines.UseCastleImpl==Defines.CastleImplementation.UNITY3D){
                return cuiCameraWindow_Unity3DOrtho.makeCameraWindow_Unity3DOrtho(parent,null,name);
            }else{
               return cuiCameraWindow_Unity.makeCameraWindow_Unity(parent,null,name); 
            }
        }
        /// <summary>
        /// Makes the same subclass choice as the overload above, but hands the given Unity camera
        /// to the subclass.
        /// </summary>
        public static cuiCameraWindow makeCameraWindow(cuiWindow parent,UnityEngine.Camera camera,string name=""){
            if(Defines.UseCastleImpl==Defines.CastleImplementation.UNITY3D){
                return cuiCameraWindow_Unity3DOrtho.makeCameraWindow_Unity3DOrtho(parent,camera,name);
            }else{
               return cuiCameraWindow_Unity.makeCameraWindow_Unity(parent,camera,name); 
            }
        }
        protected cuiCameraWindow(cuiWindow parent, string name) : base(parent, name) {
        }
        #endregion

        #region Window Methods
		/// <summary>
		/// Holds -1 until a FOV is assigned or read from attributes.
		/// </summary>
		protected float fov = -1;
		public virtual void setCamera(string cameraName) {
			this.cameraName = cameraName;
		}
        public override cuiWindowManager WindowManager {
            get {
                return base.WindowManager;
            }
            set {
                // Null and the already attached manager are ignored, so changeAll runs only when a
                // different, non-null manager is attached.
                if(windowManager != value && value != null){
                    base.WindowManager = value;
                    changeAll ();
                }
            }
        }

        /// <summary>
        /// Refreshes the pixel rectangle first and visibility second. Outside the update loop each
        /// refresh is queued on OnUpdateOnce instead of running now; inside the loop it runs
        /// immediately.
        /// </summary>
        protected void changeAll(){
            if(WindowManager != null){
                if(!WindowManager.isInUpdateLoop()){
                    WindowManager.OnUpdateOnce += updatePixelRect;
                }else{
                    updatePixelRect();
                }
                if(!WindowManager.isInUpdateLoop()){
                    WindowManager.OnUpdateOnce += updateShow;
                }else{
                    updateShow();
                }
            }
        }
        public override bool updateWindowPose(bool recursive = true){
            // Only a pose change reported by the base leads to a pixel-rectangle refresh. Without
            // a window manager the pose still updates, but nothing is refreshed or queued.
            if(base.updateWindowPose(recursive)){
                if(WindowManager != null){
                if(!WindowManager.isInUpdateLoop()){
                    WindowManager.OnUpdateOnce += updatePixelRect;
                }else{
                    updatePixelRect();
                }
                }
                return true;
            }else{
                return false;
            }
        }
        public override bool WindowShow {
            get {
                return base.WindowShow;
            }
            set {
                // Assigning the current value does nothing, so it queues no extra updateShow.
                if(value != base.WindowShow){
                    base.WindowShow = value;
                    if(WindowManager != null){
                        if(!WindowManager.isInUpdateLoop()){
                            WindowManager.OnUpdateOnce += updateShow;
                        }else{
                            updateShow();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Empty in this class, so refresh requests have no effect unless a subclass overrides this
        /// method or updateShow.
        /// </summary>
        protected virtual void updatePixelRect(){

        }
        protected virtual void updateShow(){}


        #endregion

        #region Fields and Property Values

        /// <summary>
        /// Returns null and discards any assignment in this class.
        /// </summary>
        public virtual object Camera {
			get {
				return null;
			}
			set {
			}
		}

        public event Defines.BasicWindowDelegate onCameraChange;
        /// <summary>
        /// Raises onCameraChange with this window as the sender. With no subscribers the call does
        /// nothing.
        /// </summary>
        protected void distributeOnCameraChange() {
            if (onCameraChange != null) {
                onCameraChange(this);
            }
        }

        protected string cameraName = string.Empty;
        /// <summary>
        /// The setter only stores the value. It neither raises onCameraChange nor queues a refresh,
        /// so any camera reaction to a FOV change comes from an override.
        /// </summary>
        public virtual float FOV { 
            get { return fov; } 
            set 
            {
                if(fov != value){
                    fov = value;
                }
            }
        }

			
        public string CameraName
        {
            get { return cameraName; }
            // Goes through the virtual setCamera, so an override sees every name change, including
            // names loaded from attributes.
            set { setCamera (value); }
        }
        #endregion

        #region cuiDataWindow Interface
        public override List<cuiAttributePair> getWindowDataAttributes()
        {
            List<cuiAttributePair> ret = base.getWindowDataAttributes();
            // FOV is written with float.ToString and read back with float.Parse, and both use the
            // current culture.
            ret.Add(new cuiAttributePair("FOV",FOV.ToString()));
            ret.Add(new cuiAttributePair("Camera",cameraName));
            return ret;
        }
        public override void setWindowDataAttributes(List<cuiAttributePair> attributes)
        {
            base.setWindowDataAttributes(attributes);
            cuiAttributePair currPair = null;
            // Base attributes are applied first. Then the FOV and Camera keys are read in list
            // order, so a later duplicate key wins and other keys are skipped. A FOV value that
            // float.Parse cannot read throws an exception.
            for(int i = 0; i < attributes.Count;i++){
                currPair = attributes [i];
                switch (currPair.Key) {
                    case "FOV":
                        FOV = float.Parse(currPair.Value);
                        break;
                    case "Camera":
                        setCamera(currPair.Value);
                        break;
                    default:
                        break;
                }
                
            }
        }
        #endregion

    }
}
