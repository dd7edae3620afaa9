/*
 * Runs registered cleanup handlers when the application quits, using one scene object that the
 * first registration finds by name or creates. The object is marked DontSave so it stays out of
 * saved scenes.
 */
using UnityEngine;

namespace Castle.Utilities {
    public class cauCastleCleanup : MonoBehaviour {
        protected static cauCastleCleanup inst;
        public delegate void CleanUpEvent();
        private const string NAME = "CastleCleanup_Object";

        protected static event CleanUpEvent cleanup;
        public static void addCleanupHandler(CleanUpEvent handler) {
            cleanup += handler;

            // The lookup runs only while no instance is cached; a found object is reused and gets
            // this component only if it lacks one.
            if(inst == null) {
                GameObject go = GameObject.Find(NAME);
                if(go == null) {
                    go = new GameObject(NAME);
                }
                go.SetActive(true);
                go.hideFlags = HideFlags.DontSave;

                inst = go.GetComponent<cauCastleCleanup>();
                if(inst == null) {
                    inst = go.AddComponent<cauCastleCleanup>();
                }
            }

        }

        private void OnApplicationQuit() {
            cleanup();
            cauGameObjectPool.DestroyThis(gameObject);
        }
    }
}
