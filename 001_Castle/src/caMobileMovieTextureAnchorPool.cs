/*
 * Pools movie-texture window anchors in a static list so they can be reused across windows.
 * Deposit detaches an anchor from its parent and target and stores it. Withdraw normalizes the
 * movie path, then takes a pooled anchor with the same path, then one with an empty path, and
 * otherwise constructs a new anchor for the target. Clear empties the pool and destroys each
 * anchor.
 */
using System;
using System.Collections.Generic;
using Castle;

namespace Castle
{
    public class caMobileMovieTextureAnchorPool
    {
        /// <summary>
        /// Protected so the class is used only through its static members.
        /// </summary>
        protected caMobileMovieTextureAnchorPool() { }

        protected static List<cuiMobileMovieTexturedWindowAnchor_Unity3DOrtho> pool = new List<cuiMobileMovieTexturedWindowAnchor_Unity3DOrtho>();

        public static void Clear()
        {
            //retain a hard reference to the existing data
            while (pool.Count > 0) {
                // Each anchor is taken off the list before destroyAnchor runs, so the pool never
                // holds a destroyed anchor.
                cuiMobileMovieTexturedWindowAnchor_Unity3DOrtho targ = pool[0];

                //Remove the refernce from the current container
                pool.RemoveAt(0);

                //clear the data
                if (targ != null) {
                    targ.destroyAnchor();
                    targ = null;
                }
            }
        }

        public static cuiMobileMovieTexturedWindowAnchor_Unity3DOrtho Withdraw(cuiAnchoredAnimatedTexturedWindow target, string moviePath)
        {
            // Lookups compare the converted form, so two raw paths that convert to the same string
            // share a pooled anchor.
            moviePath = cuiMobileMovieTexturedWindowAnchor_Unity3DOrtho.convertToMoviePath(moviePath);

            UnityEngine.Debug.Log("cuiMobileMovieTexturedWindowAnchor_Unity3DOrtho.Withdraw.moviePath: " + moviePath);

            //return an anchor with same movie_path, if it exists
            for (int i = 0; i < pool.Count; ++i) {
                // The first match in pool order wins. It is removed from the pool, so a pooled
                // anchor is handed out only once.
                if (pool[i].MoviePath == moviePath) {
                    var ret = pool[i];
                    ret.Target = target;
                    pool.RemoveAt(i);
                    UnityEngine.Debug.Log("Retrieving Existing MMT: " + moviePath + " PoolCount: " + pool.Count);
                    return ret;
                }
            }

            //return an anchor without a movie_path, if it exists
            if (pool.Count > 0) {
                for (int i = 0; i < pool.Count; ++i) {
                    // An anchor with no movie loaded is the second choice, before a new one is
                    // built.
                    if (pool[i].MoviePath == String.Empty) {
                        var ret = pool[i];
                        pool.RemoveAt(i);
                        ret.Target = target;
                        UnityEngine.Debug.Log("Retrieving Found empty MMT for: " + moviePath + " PoolCount: " + pool.Count);
                        return ret;
                    }
                }
            }

            // This list is built only for the log message below.
            string poolList = String.Empty;
            for (int i = 0; i < pool.Count; ++i) {
                poolList = poolList + pool[i].MoviePath + "\n";
            }

            //return a new anchor
            UnityEngine.Debug.Log("Retrieving create new MMT for: " + moviePath + " PoolCount: " + pool.Count + " \n"  + poolList);
            return new cuiMobileMovieTexturedWindowAnchor_Unity3DOrtho(target);
        }

        /// <summary>
        /// Taking the argument by ref lets the caller's variable be set to null, even when null was
        /// passed in.
        /// </summary>
        public static void Deposit(ref cuiMobileMovieTexturedWindowAnchor_Unity3DOrtho anchor)
        {
            if (anchor != null) {
                anchor.removeFromParentAnchor();
                anchor.Target = null;
                pool.Add(anchor);
            }

            anchor = null;
        }
    }
}
