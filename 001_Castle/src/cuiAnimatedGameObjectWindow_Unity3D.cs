/*
 * Unity3D form of the animated GameObject window and the type that the base class factories
 * create. It adds an orthographic anchor and a parent lookup used for anchoring. The prefab
 * factory builds the window with no object and then assigns PrefabPath.
 */
using UnityEngine;
using System;

namespace Castle
{
    public class cuiAnimatedGameObjectWindow_Unity3D : cuiAnimatedGameObjectWindow, cuiAnchoredGameObjectWindow, cuiAnchoredWindow
    {
        protected cuiGameObjectWindowAnchor_Unity3DOrtho anchor;

        protected cuiAnimatedGameObjectWindow_Unity3D(cuiWindow parent, GameObject gameObject, string name = "") : base(parent, gameObject, name)
        {
            // The anchor receives this window at construction and is exposed through Anchor.
            anchor = new cuiGameObjectWindowAnchor_Unity3DOrtho(this);
        }

        public static cuiAnimatedGameObjectWindow_Unity3D makeAnimatedGameObjectWindow_Unity3D(cuiWindow parent, string prefabResource, string name = "")
        {
            GameObject gameObject = null;
            cuiAnimatedGameObjectWindow_Unity3D T = makeAnimatedGameObjectWindow_Unity3D(parent, gameObject, name);
            
            T.PrefabPath = prefabResource;

            return T;
        }

        public static cuiAnimatedGameObjectWindow_Unity3D makeAnimatedGameObjectWindow_Unity3D(cuiWindow parent, GameObject gameObject, string name = "")
        {
            cuiAnimatedGameObjectWindow_Unity3D returnValue = null;
            returnValue = new cuiAnimatedGameObjectWindow_Unity3D(parent, gameObject, name);

            return returnValue;
        }

        public cuiWindowAnchor Anchor
        {
            get {
                return anchor;
            }
        }

        public cuiWindow getWindow()
        {
            return this;
        }

        public override Type getUnityType()
        {
            // Reports the base animated type, not this subclass.
            return typeof(cuiAnimatedGameObjectWindow);
        }

        public cuiAnchoredWindow Parent
        {
            get
            {
                // Returns null when the parent is not an anchored window, and also when there is
                // no parent.
                if (this.parent is cuiAnchoredWindow)
                {
                    return (cuiAnchoredWindow)this.parent;
                }
                return null;
            }
        }
    }
}
