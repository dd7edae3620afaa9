/*
 * Keeps a static pointer to the live component and, while it is enabled, calls
 * GL.IssuePluginEvent(7) once at the end of every rendered frame.
 */
using UnityEngine;
using System.Collections;

namespace MMT
{
    public class MobileMovieManager : MonoBehaviour
    {
        public static MobileMovieManager Instance;

        void Awake()
        {
            Instance = this;
        }

        void OnDestroy()
        {
            Instance = null;
        }

        void OnEnable()
        {
            // The coroutine is started by name so that OnDisable can stop it with the same string.
            StartCoroutine("DecodeCoroutine");
        }

        void OnDisable()
        {
            StopCoroutine("DecodeCoroutine");
        }

        private IEnumerator DecodeCoroutine()
        {
            while (true) {
                yield return new WaitForEndOfFrame();
                GL.IssuePluginEvent(7);
            }
        }
    }
}
