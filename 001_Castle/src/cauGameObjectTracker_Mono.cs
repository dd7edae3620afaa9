/*
 * Attached to a scene object, it projects that object's world position through a camera into
 * screen pixels with a top-left origin each frame. It stores the result, moves an optional target
 * window there plus an offset, and raises a position event. The factory methods add the component
 * and choose either the given camera or Camera.main, which FromCamera resolves on every read.
 * Setting either offset switches the offset mode and runs an update at once.
 */
using UnityEngine;
using Castle.Units;

namespace Castle {
    public class cauGameObjectTracker_Mono : MonoBehaviour, Utilities.cauGameObjectTracker {

        private Vector2i screenPos;

        public bool useCameraMain = false;
        public Camera fromCamera;

        private cuiWindow targetWindow;
        private bool useRelativeOffset;
        private Vector2i offset;
        private Vector2f relativeOffset;

        public static Utilities.cauGameObjectTracker makeTracker(GameObject sourceGameObject, Camera camera = null, cuiWindow targetWindow = null) {
            if(sourceGameObject != null) {
                cauGameObjectTracker_Mono tracker = sourceGameObject.AddComponent<cauGameObjectTracker_Mono>();
                tracker.TargetWindow = targetWindow;
                if(camera != null) {
                    tracker.FromCamera = camera;
                }
                else {
                    // Without a camera, the tracker follows Camera.main, which FromCamera looks up
                    // each time it is read.
                    tracker.useCameraMain = true;
                }
                Debug.Log("UseCameraMain: " + tracker.useCameraMain);
                return tracker;
            }
            return null;
        }

        public static Utilities.cauGameObjectTracker makeTracker(GameObject sourceGameObject, bool useCameraMain, cuiWindow targetWindow = null) {
            if(sourceGameObject != null) {
                cauGameObjectTracker_Mono tracker = sourceGameObject.AddComponent<cauGameObjectTracker_Mono>();
                tracker.useCameraMain = useCameraMain;
                tracker.TargetWindow = targetWindow;
                return tracker;
            }
            return null;
        }

        private void Update() {
            // With no camera, nothing updates and ScreenPos keeps its last value.
            if(FromCamera != null) {
                Vector3 viewPortPos = FromCamera.WorldToViewportPoint(this.gameObject.transform.position);
                Vector2i windowPos = new Vector2i(FromCamera.pixelWidth, FromCamera.pixelHeight);
                windowPos.x = (int)(windowPos.x * viewPortPos.x);
                // Viewport y grows upward, so it is flipped: with pixelHeight 600 and viewport y
                // 0.25, y becomes 600 - 150 = 450, and x with pixelWidth 800 at 0.5 becomes 400.
                windowPos.y = windowPos.y - (int)(windowPos.y * viewPortPos.y);
                updateScreenPos(windowPos);
            }
        }

        public Vector2i ScreenPos {
            get { return screenPos; }
        }
        
        private void updateScreenPos(Vector2i pos) {
            screenPos = pos;
            if(TargetWindow != null) { TargetWindow.Pos = pos + AppliableOffset; }

            // The event carries the projected position without the offset that was applied to the
            // window.
            if(onScreenPosEvent != null) { onScreenPosEvent(screenPos); }
        }
        public event Defines.OnPositionDelegate onScreenPosEvent;
        public GameObject SourceGameObject {
            get { return gameObject; }
        }

        public Camera FromCamera {
            get { if(useCameraMain) { return Camera.main; } else { return fromCamera; } }
            set { fromCamera = value; }
        }

        public cuiWindow TargetWindow {
            get { return targetWindow; }
            set { targetWindow = value; }
        }
        
        public Vector2i Offset {
            get { return offset; }
            // Each offset setter records which mode is active and calls Update, so the window
            // moves without waiting for the next frame.
            set { offset = value; useRelativeOffset = false; Update(); }
        }
        public Vector2f RelativeOffset {
            get { return relativeOffset; }
            set { relativeOffset = value; useRelativeOffset = true; Update(); }
        }
        protected Vector2i AppliableOffset {
            get {
                if(useRelativeOffset) {
                    if(TargetWindow != null && this.SourceGameObject != null) {
                        // The relative offset scales with the target window's size, e.g. size
                        // (200, 50) and relative (-0.5, -1) give (-100, -50).
                        return new Vector2i((TargetWindow.Size.x * relativeOffset.x), TargetWindow.Size.y * relativeOffset.y);
                    }
                    else {
                        // With no target window, the relative offset resolves to zero.
                        return new Vector2i(0, 0);
                    }
                }
                else {
                    return offset;
                }
            }
        }
    }
}
