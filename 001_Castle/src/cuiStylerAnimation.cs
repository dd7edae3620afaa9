/*
 * Holds a window animation as six keyframe lists whose coordinates are resolved against the target
 * only when the animation is built. generateAnimation turns every list into pixel keys on the
 * shared cuiWindowAnimation: fixed keys are used as given, offset keys are added to the target's
 * current position and size, and relative keys are scaled by the target, its parent or the screen.
 * It also records which coordinate system the latest key belongs to. apply and
 * calcAppliedWindowData both rebuild the keys first; apply plays them, while calcAppliedWindowData
 * writes the last key into a window data tree. When playback ends, the end event fires and the
 * target's coordinate systems switch to the recorded one.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using UnityEngine;
using Castle.Units;
using Castle.Utilities;

namespace Castle
{
    public class cuiStylerAnimation : cuiStyler_Base
    {
        /// <summary>
        /// Gives the nested struct an explicit, namespace-qualified XML type name for
        /// XmlSerializer.
        /// </summary>
        [XmlTypeAttribute("Castle.cuiStylerAnimation.RelativeAnimationKey")]
        public struct RelativeAnimationKey
        {
            /// <summary>
            /// Unlike AnimationKey, pos and size here are fractional factors rather than pixels;
            /// generateAnimation multiplies them by the target size, the parent size or the screen
            /// size, depending on which list holds the key.
            /// </summary>
            public bool show;
            public Vector2f pos; //! Target Pos
            public Vector2f size;//! Target Size
            //! \brief Positional Interpolation Mode
            public readonly cuiWindowAnimation.AnimationKey.MODE mode;
            /// <summary>
            /// Position of the key on the animation timeline; among all lists, the key with the
            /// greatest timePoint decides finalCoordSystem.
            /// </summary>
            public float timePoint;
            //! \brief basic constructor
            public RelativeAnimationKey(float _timePoint, bool _show, Vector2f _pos, Vector2f _size, cuiWindowAnimation.AnimationKey.MODE _mode = cuiWindowAnimation.AnimationKey.MODE.NONE)
            {
                show = _show;
                timePoint = _timePoint;
                pos = _pos;
                size = _size;
                // mode is readonly, so it can only be set here; a key that needs another mode has
                // to be rebuilt.
                mode = _mode;
            }
            //! \brief generate attribute string for serialization
            public string getRelativeKeyAttr()
            {
                // Writes five ';'-separated fields in the order parseRelativeKeyAttr reads them;
                // e.g. timePoint 0.5, show true and mode NONE give "0.5;True;<pos>;<size>;NONE",
                // with the vectors in cuiFactory's format.
                string keyAttr = timePoint.ToString() + ";" +
                          show.ToString() + ";" + cuiFactory.makeVector2f(pos) + ";" + cuiFactory.makeVector2f(size) + ";" + mode.ToString();
            
                return keyAttr;
            }

            //! \brief parse attribute string for deserialization
            public static RelativeAnimationKey parseRelativeKeyAttr(string keyAttr)
            {
                // time; bShow; vec2f pos; vec2f size; mode
                const int attrNum = 5;
                // Four tokens is the form without a mode; such a key is read with mode NONE.
                const int attrNoMode = 4;
                
                string[] tokens = keyAttr.Split(';');

                // Any exception from the float, bool, vector or enum parsing falls through to the
                // default key below instead of reaching the caller.
                try
                {
                    if (tokens.Length == attrNoMode)
                    {
                        return new RelativeAnimationKey(float.Parse(tokens[0]),
                                                bool.Parse(tokens[1]), cuiFactory.parseVector2f(tokens[2]), cuiFactory.parseVector2f(tokens[3]), cuiWindowAnimation.AnimationKey.MODE.NONE);
                    }
                    else if(tokens.Length == attrNum)
                    {
                        return new RelativeAnimationKey(float.Parse(tokens[0]),
                                                bool.Parse(tokens[1]), cuiFactory.parseVector2f(tokens[2]), cuiFactory.parseVector2f(tokens[3]), (cuiWindowAnimation.AnimationKey.MODE)Enum.Parse(typeof(cuiWindowAnimation.AnimationKey.MODE), tokens[4]));
                    }

                }
                catch (System.Exception)
                {
                }

                // Reached on a parse failure or on a token count other than 4 or 5: the result is
                // a hidden key at time 0 with zero position and size, which setSerialAttributes
                // still adds to its list.
                return new RelativeAnimationKey(0, false, new Vector2f(0, 0), new Vector2f(0, 0), cuiWindowAnimation.AnimationKey.MODE.NONE);
            }
        };
        
        // keyframes
        private List<cuiWindowAnimation.AnimationKey> keyList = new List<cuiWindowAnimation.AnimationKey>();
        //! \brief animation defined by an explicit offset
        private List<cuiWindowAnimation.AnimationKey> offsetKeyList = new List<cuiWindowAnimation.AnimationKey>();
        //! \brief animation defined by a relative offset
        private List<RelativeAnimationKey> relativeOffsetKeyList = new List<RelativeAnimationKey>();
        //! \brief animation defined by a relative offset (screen relative, not parent relative)
        private List<RelativeAnimationKey> screenRelativeOffsetKeyList = new List<RelativeAnimationKey>();
        //! \brief animation defined by a absolute screen relative coordinates
        private List<RelativeAnimationKey> screenRelativeKeyList = new List<RelativeAnimationKey>();
        //! \brief animation defined by a relative animation, using the windows parent size as size reference
        private List<RelativeAnimationKey> relativeKeyList = new List<RelativeAnimationKey>();

        //! \brief place holder to indicate coordinate system after animation
        private cuiWindow.Coordinates finalCoordSystem;

        //! \brief cuiWindowAnimation object
        public cuiWindowAnimation animation;

        /// <summary>
        /// Setting the current target again does nothing, and null only detaches. On a switch, the
        /// old window loses this styler's events and registration before the new one gains them, so
        /// through this setter the styler is registered on at most one window.
        /// </summary>
        public override cuiWindow Target
        {
            set
            {
                if (value != target)
                {
                    if (target != null)
                    {
                        removeTargetEvents(target);
                        target.removeStyler(this);
                        target = null;
                    }
                    if (value != null)
                    {
                        addTargetEvents(value);
                        target = value;
                        target.addStyler(this);
                    }
                }
            }
        }

        /// <summary>
        /// Left empty, so the animation runs only when apply is called.
        /// </summary>
        protected override void autoApply()
        {
        }
        private Defines.BasicWindowDelegate animationEndHandlers;
        /// <summary>
        /// The custom accessors swap the delegate with Interlocked.CompareExchange in a retry loop,
        /// so concurrent subscribe and unsubscribe calls do not lose each other's changes.
        /// </summary>
        public event Defines.BasicWindowDelegate OnAnimationEnd
        {
            add
            {
                Defines.BasicWindowDelegate previousHandler;
                Defines.BasicWindowDelegate currentHandler = animationEndHandlers;

                do
                {
                    previousHandler = currentHandler;
                    // If another thread replaced the delegate after it was read, CompareExchange
                    // returns that newer value, the loop test fails and the combine is redone on
                    // it.
                    currentHandler = System.Threading.Interlocked.CompareExchange<Defines.BasicWindowDelegate>(
                    ref animationEndHandlers, (Defines.BasicWindowDelegate)System.Delegate.Combine(previousHandler, value), currentHandler);

                } while (currentHandler != previousHandler);
            }
            remove
            {
                Defines.BasicWindowDelegate previousHandler;
                Defines.BasicWindowDelegate currentHandler = animationEndHandlers;

                do
                {
                    previousHandler = currentHandler;
                    currentHandler = System.Threading.Interlocked.CompareExchange<Defines.BasicWindowDelegate>(
                    ref animationEndHandlers, (Defines.BasicWindowDelegate)System.Delegate.Remove(previousHandler, value), currentHandler);
                } while (currentHandler != previousHandler);
            }
        }

        /// <summary>
        /// Subscribers are called before the target's PositionCoordinates and SizeCoordinates are
        /// switched to the system of the latest key from the last generateAnimation.
        /// </summary>
        private void handle_OnAnimationEnd(cuiWindow sender)
        {
            if (animationEndHandlers != null) animationEndHandlers(sender);
            
            if (target != null)
            {
                target.PositionCoordinates = finalCoordSystem;
                target.SizeCoordinates = finalCoordSystem;
            }
            else
            {
                Debug.LogWarning("Animation has null target. Position and Size coordinates NOT reset");
            }
        }

        public cuiStylerAnimation()
        {
            // The animation starts without a window; addTargetEvents hands it the target once one
            // is set, and the subscription below routes every animation end to
            // handle_OnAnimationEnd.
            animation = new cuiWindowAnimation(null);
            animation.OnAnimationEnd += handle_OnAnimationEnd;
        }

        //! \brief generates all animation keys according to the input - must be called always before apply()
        private void generateAnimation()
        {
            // Clearing first keeps repeated calls, one per apply or calcAppliedWindowData, from
            // stacking duplicate keys.
            animation.clear();
            // Tracks the greatest timePoint seen so far. The comparison is strict, so on equal
            // times the list handled first keeps its system, and keys at time 0 never change
            // finalCoordSystem, which then keeps its previous value. Lists are handled in this
            // order: fixed, offset, relative offset, parent relative, screen relative offset,
            // screen relative.
            float timeLeastFinalPosition = 0;
            foreach(var k in this.keyList)
            {
                animation.addKey(k);
                if (timeLeastFinalPosition < k.timePoint)
                {
                    finalCoordSystem = cuiWindow.Coordinates.Local;
                    timeLeastFinalPosition = k.timePoint;
                }
            }

            // All keys except the fixed ones depend on the current geometry; without a target
            // parent, offset, relative and screen keys are all skipped and only keyList reaches
            // the animation.
            if (Target != null && Target.Parent != null)
            {
                // offset animation - overloadable method - might be resource demanding and need caching in order to guarantee max speed
                foreach (var k in offsetKeyList)
                {
                    // Pixel offsets are added to the current geometry: key pos (10,-5) on a target
                    // at (100,50) gives (110,45); size is handled the same way.
                    animation.addKey(new cuiWindowAnimation.AnimationKey( k.timePoint, k.show,
                        new Vector2i(Target.Pos.x + k.pos.x, Target.Pos.y + k.pos.y),
                        new Vector2i(Target.Size.x + k.size.x, Target.Size.y + k.size.y), k.mode));
                    if (timeLeastFinalPosition < k.timePoint)
                    {
                        finalCoordSystem = cuiWindow.Coordinates.Local;
                        timeLeastFinalPosition = k.timePoint;
                    }
                }

                // relative to target size offset animation - overloadable method - might be resource demanding and need caching in order to guarantee max speed
                foreach (RelativeAnimationKey k in relativeOffsetKeyList)
                {
                    // Fractions of the target's own size are added to its position and size:
                    // target pos (100,50), size (200,100), key pos (0.5,0) and size (-0.5,0) give
                    // pos (200,50) and size (100,100). The int casts truncate toward zero.
                    animation.addKey(new cuiWindowAnimation.AnimationKey(k.timePoint, k.show,
                        new Vector2i(Target.Pos.x + (int)((float)Target.Size.x * k.pos.x), Target.Pos.y + (int)((float)Target.Size.y * k.pos.y)),
                        new Vector2i(Target.Size.x + (int)((float)Target.Size.x * k.size.x), Target.Size.y + (int)((float)Target.Size.y * k.size.y)), k.mode));
                    if (timeLeastFinalPosition < k.timePoint)
                    {
                        finalCoordSystem = cuiWindow.Coordinates.LocalRelative;
                        timeLeastFinalPosition = k.timePoint;
                    }
                }

                // relative to parent size animation - overloadable method - might be resource demanding and need caching in order to guarantee max speed
                foreach (RelativeAnimationKey k in relativeKeyList)
                {
                    // The result is absolute within the parent and ignores the target's own
                    // geometry: parent size (800,600) and key pos (0.25,0.5) give pos (200,300).
                    animation.addKey(new cuiWindowAnimation.AnimationKey(k.timePoint, k.show,
                        new Vector2i((int)((float)Target.Parent.Size.x * k.pos.x), (int)((float)Target.Parent.Size.y * k.pos.y)),
                        new Vector2i((int)((float)Target.Parent.Size.x * k.size.x), (int)((float)Target.Parent.Size.y * k.size.y)), k.mode));
                    if (timeLeastFinalPosition < k.timePoint)
                    {
                        finalCoordSystem = cuiWindow.Coordinates.LocalRelative;
                        timeLeastFinalPosition = k.timePoint;
                    }
                }
                
                // Screen-based keys need a window manager for the viewport; without one they are
                // dropped while the parent-based keys above are kept.
                if (Target.WindowManager != null)
                {
                    // The screen size is read once and shared by both screen-based lists.
                    Vector2i resolution = Target.WindowManager.getViewport().ScreenSize;
                
                    foreach(RelativeAnimationKey k in screenRelativeOffsetKeyList)
                    {
                        // A fraction of the screen is added to the current geometry: on a
                        // 1920×1080 screen, key pos (0.1,0) adds roughly 192 to the target's x and
                        // leaves y unchanged.
                        animation.addKey(new cuiWindowAnimation.AnimationKey(k.timePoint, k.show,
                            new Vector2i(Target.Pos.x + resolution.x * k.pos.x, Target.Pos.y + resolution.y * k.pos.y),
                            new Vector2i(Target.Size.x + resolution.x * k.size.x, Target.Size.y + resolution.y * k.size.y), k.mode));
                        if (timeLeastFinalPosition < k.timePoint)
                        {
                            finalCoordSystem = cuiWindow.Coordinates.ScreenRelative;
                            timeLeastFinalPosition = k.timePoint;
                        }
                    }
                
                    foreach(RelativeAnimationKey k in screenRelativeKeyList)
                    {
                        // Absolute screen fractions: key pos (0.5,0.5) on 1920×1080 gives about
                        // (960,540), whatever the target or parent geometry.
                        animation.addKey(new cuiWindowAnimation.AnimationKey(k.timePoint, k.show,
                            new Vector2i(resolution.x * k.pos.x, resolution.y * k.pos.y),
                            new Vector2i(resolution.x * k.size.x, resolution.y * k.size.y), k.mode));
                        if (timeLeastFinalPosition < k.timePoint)
                        {
                            finalCoordSystem = cuiWindow.Coordinates.ScreenRelative;
                            timeLeastFinalPosition = k.timePoint;
                        }
                    }
                }
            }
        }

        //! \brief apply the stored animation to its target
        public override void apply()
        {
            // Without a target nothing is built or played; because keys are rebuilt on every call,
            // they follow the target's geometry at the moment of apply.
            if (Target == null) return;

            generateAnimation();
            animation.play();
        }
        //! \brief add a position key
        public void addKey(float timePoint, bool show, Vector2i pos, Vector2i size, cuiWindowAnimation.AnimationKey.MODE mode = cuiWindowAnimation.AnimationKey.MODE.NONE)
        {
            // Keys are only stored here; they reach the animation on the next generateAnimation.
            keyList.Add(new cuiWindowAnimation.AnimationKey( timePoint, show, pos, size, mode));
        }
        //! \brief add an offset key
        public void addOffsetKey(float timePoint, bool show, Vector2i pos, Vector2i size, cuiWindowAnimation.AnimationKey.MODE mode = cuiWindowAnimation.AnimationKey.MODE.NONE)
        {
            offsetKeyList.Add(new cuiWindowAnimation.AnimationKey(timePoint, show, pos, size, mode));
        }

        /// <summary>
        /// pos and size are fractions of the target's current size, added to its current position
        /// and size when the animation is built.
        /// </summary>
        public void addRelativeOffsetKey(float timePoint, bool show, Vector2f pos, Vector2f size, cuiWindowAnimation.AnimationKey.MODE mode = cuiWindowAnimation.AnimationKey.MODE.NONE)
        {
            relativeOffsetKeyList.Add(new RelativeAnimationKey(timePoint, show, pos, size, mode));
        }

        //! \brief relative to screen
        public void addScreenRelativeOffsetKey(float timePoint, bool show, Vector2f pos, Vector2f size, cuiWindowAnimation.AnimationKey.MODE mode = cuiWindowAnimation.AnimationKey.MODE.NONE)
        {
            // pos and size are fractions of the screen size, added to the target's current
            // position and size.
            screenRelativeOffsetKeyList.Add(new RelativeAnimationKey(timePoint, show, pos, size, mode));
        }

        /// <summary>
        /// pos and size are fractions of the parent size, giving an absolute position and size
        /// inside the parent.
        /// </summary>
        public void addRelativeKey(float timePoint, bool show, Vector2f pos, Vector2f size, cuiWindowAnimation.AnimationKey.MODE mode = cuiWindowAnimation.AnimationKey.MODE.NONE)
        {
            relativeKeyList.Add(new RelativeAnimationKey(timePoint, show, pos, size, mode));
        }


        //! \brief add interpolation key (relative to screen size)
        public void addScreenRelativeKey(float timePoint, bool show, Vector2f pos, Vector2f size, cuiWindowAnimation.AnimationKey.MODE mode = cuiWindowAnimation.AnimationKey.MODE.NONE)
        {
            // The resulting position and size do not depend on the target's current geometry.
            screenRelativeKeyList.Add(new RelativeAnimationKey(timePoint, show, pos, size, mode));
        }
        //! \brief clear all keys
        public void clearAllKeys()
        {
            // Only the stored key lists are emptied; Speed, Loop and the keys already built inside
            // animation stay until the next generateAnimation.
            keyList.Clear();
            offsetKeyList.Clear();
            relativeOffsetKeyList.Clear();
            screenRelativeOffsetKeyList.Clear();
            relativeKeyList.Clear();
            screenRelativeKeyList.Clear();
        }
        //! \brief loop getter. if animation is infinitely looped, it wont have next callback called
        public bool Loop
        {
            get
            {
                return animation.Loop;
            }
            set
            {
                animation.Loop = value;
            }
        }
        //! \brief animation speed getter (1 is normal, 2 is x2 faster)
        public float Speed
        {
            get
            {
                return animation.Speed;
            }
            set
            {
                animation.Speed = value;
            }
        }
        //! \brief animaton calculation for css applying
        public override cuiWindowDataType calcAppliedWindowData(cuiWindow ancestorOfTarget)
        {
            // Produces window data as if the animation had already finished: the final key's pos,
            // size and show replace the target's entries inside ancestorOfTarget's data tree, and
            // the whole tree is returned.
            if (Target != null)
            {
                string path = Target.getPathToParent(ancestorOfTarget);
                // An empty path is accepted only when the target is the ancestor itself; otherwise
                // it counts as "not an ancestor" and throws below.
                if (path != String.Empty || Target == ancestorOfTarget)
                {
                    cuiWindowDataType root = ancestorOfTarget.getWindowData();
                    if (animation != null)
                    {
                        // Rebuilding here makes the final key reflect the current geometry, the
                        // same keys apply would play.
                        generateAnimation();
                    }
                    if (animation != null)
                    {
                        cuiWindowDataType newData = cuiWindowDataType.getWdtByPath(path, root);
                        if (newData != null)
                        {
                            List<cuiWindowAnimation.AnimationKey> keys = animation.getKeys();
                            if (keys.Count > 0)
                            {
                                // The last entry from getKeys is taken as the end state; with no
                                // keys the data node is left unchanged.
                                cuiWindowAnimation.AnimationKey finalPos = keys[keys.Count - 1];
                                // Both the absolute and the relative forms are removed, so after
                                // the writes below the node holds exactly one position, one size
                                // and one show entry.
                                newData.removeAttribute("RelativePos");
                                newData.removeAttribute("Pos");
                                newData.removeAttribute("RelativeSize");
                                newData.removeAttribute("Size");
                                newData.removeAttribute("Show");

                                if (
                                    Target.UseRelativePos && Target.Parent.RelativeSize != new Vector2f(0, 0)
                                    )
                                {
                                    // Pixels are turned back into fractions of the parent size:
                                    // final pos (200,300) in a parent of (800,600) gives relative
                                    // pos (0.25,0.5).
                                    cuiAttributePair newRelPosAttr = cuiFactory.makeRelativePosAttr(new Vector2f((float)(finalPos.pos.x) / (float)Target.Parent.Size.x, (float)(finalPos.pos.y) / (float)Target.Parent.Size.y));
                                    newData.addAttribute(newRelPosAttr);
                                }
                                else
                                {
                                    newData.addAttribute(cuiFactory.makePosAttr(finalPos.pos));
                                }

                                if (
                                    Target.UseRelativeSize && Target.Parent.RelativeSize != new Vector2f(0, 0)
                                    )
                                {
                                    // Same conversion for size: final size (400,150) in a parent
                                    // of (800,600) gives (0.5,0.25).
                                    cuiAttributePair newRelSizeAttr = cuiFactory.makeRelativeSizeAttr(new Vector2f((float)(finalPos.size.x) / (float)Target.Parent.Size.x, (float)(finalPos.size.y) / (float)Target.Parent.Size.y));
                                    newData.addAttribute(newRelSizeAttr);
                                }
                                else
                                {
                                    newData.addAttribute(cuiFactory.makeSizeAttr(finalPos.size));
                                }

                                // Written as the bool's text, "True" or "False".
                                newData.addAttribute("Show", finalPos.show.ToString());
					        }
                        }
                    }
                    else
                    {
                        throw new System.Exception("cuiStyler_Base.calcAppliedWindowData: No Animation Generated");
                    }
				    // The root of the ancestor's tree is returned, not just the target's node.
				    return root;
                }
                else
                {
                    throw new System.Exception("cuiStyler_Base.calcAppliedWindowData: ancestorOfTarget is NOT ancestor of Target Window");
                }
            }
            else
            {
                throw new System.Exception("cuiStyler_Base.calcAppliedWindowData: Target == NULL");
            }
        }
        #region events

        protected override void removeTargetEvents(cuiWindow win)
        {
            base.removeTargetEvents(win);
        }

        protected override void addTargetEvents(cuiWindow win)
        {
            base.addTargetEvents(win);
            // Runs after the base hooks and hands the window to the animation, so playback moves
            // this target.
            animation.Target = win;
        }
        #endregion

        #region serial
        /// <summary>
        /// Order is Speed, Loop, then one entry per key, list by list. The names must match the
        /// constants in setSerialAttributes, since each entry finds its list by name alone;
        /// parent-relative keys are stored under "RelativeAnimationKey".
        /// </summary>
        public override List<cuiAttributePair> getSerialAttributes()
        {
            const string speedKey = "Speed";
            const string loopKey = "Loop";
            const string keyKey = "Key";
            const string offsetKeyKey = "OffsetKey";
            const string relativeOffsetKeyKey = "RelativeOffsetKey";
            const string screenRelativeOffsetKeyKey = "ScreenRelativeOffsetKey";
            const string screenRelativeKeyKey = "ScreenRelativeKey";
            const string relativeKeyKey = "RelativeAnimationKey";
  
            List<cuiAttributePair> attr = base.getSerialAttributes();

            // These texts are read back with float.Parse and bool.Parse.
            attr.Add(cuiFactory.makeAttr(speedKey, animation.Speed.ToString()));
            attr.Add(cuiFactory.makeAttr(loopKey, animation.Loop.ToString()));
            foreach(var k in keyList)
            {
                attr.Add(cuiFactory.makeAttr(keyKey, k.getKeyAttr()));
            }
            foreach(var k in offsetKeyList)
            {
                attr.Add(cuiFactory.makeAttr(offsetKeyKey, k.getKeyAttr()));
            }
            foreach(var k in relativeOffsetKeyList)
            {
                attr.Add(cuiFactory.makeAttr(relativeOffsetKeyKey, k.getRelativeKeyAttr()));
            }
            foreach (var k in screenRelativeOffsetKeyList)
            {
                attr.Add(cuiFactory.makeAttr(screenRelativeOffsetKeyKey, k.getRelativeKeyAttr()));
            }
            foreach (var k in screenRelativeKeyList)
            {
                attr.Add(cuiFactory.makeAttr(screenRelativeKeyKey, k.getRelativeKeyAttr()));
            }
            foreach (var k in relativeKeyList)
            {
                attr.Add(cuiFactory.makeAttr(relativeKeyKey, k.getRelativeKeyAttr()));
            }
            return attr;
        }

        /// <summary>
        /// The base class receives the whole list first. All six key lists are then emptied, so
        /// loading replaces the existing keys instead of appending to them. Keys are added in
        /// attribute order, a repeated Speed or Loop entry keeps its last value, and unknown names
        /// are ignored here.
        /// </summary>
        public override void setSerialAttributes(List<cuiAttributePair> attrList, cuiWindow relativeTo = null)
        {
            const string speedKey = "Speed";
            const string loopKey = "Loop";
            const string keyKey = "Key";
            const string offsetKeyKey = "OffsetKey";
            const string relativeOffsetKeyKey = "RelativeOffsetKey";
            const string screenRelativeOffsetKeyKey = "ScreenRelativeOffsetKey";
            const string screenRelativeKeyKey = "ScreenRelativeKey";
            const string relativeKeyKey = "RelativeAnimationKey";
            
            

            base.setSerialAttributes(attrList, relativeTo);
            keyList.Clear();
            offsetKeyList.Clear();
            relativeOffsetKeyList.Clear();
            screenRelativeOffsetKeyList.Clear();
            screenRelativeKeyList.Clear();
            relativeKeyList.Clear();

            foreach (cuiAttributePair pair in attrList)
            {
                switch (pair.Key)
                {
                    // Speed and Loop forward to animation and take effect at once, unlike keys,
                    // which wait for the next generateAnimation.
                    case speedKey: Speed = float.Parse(pair.Value); break;
                    case loopKey: Loop = bool.Parse(pair.Value); break;
                    case keyKey:
                        keyList.Add(cuiWindowAnimation.AnimationKey.parseKeyAttr(pair.Value));
                        break;
                    case offsetKeyKey:
                        offsetKeyList.Add(cuiWindowAnimation.AnimationKey.parseKeyAttr(pair.Value));
                        break;
                    case relativeOffsetKeyKey:
                        // A malformed relative key does not throw; the parser returns its hidden
                        // default key, which is added as well.
                        relativeOffsetKeyList.Add(cuiStylerAnimation.RelativeAnimationKey.parseRelativeKeyAttr(pair.Value));
                        break;
                    case screenRelativeOffsetKeyKey:
                        screenRelativeOffsetKeyList.Add(cuiStylerAnimation.RelativeAnimationKey.parseRelativeKeyAttr(pair.Value));
                        break;
                    case screenRelativeKeyKey:
                        screenRelativeKeyList.Add(cuiStylerAnimation.RelativeAnimationKey.parseRelativeKeyAttr(pair.Value));
                        break;
                    case relativeKeyKey:
                        relativeKeyList.Add(cuiStylerAnimation.RelativeAnimationKey.parseRelativeKeyAttr(pair.Value));
                        break;
                  
                    default: break;
                }
            }
        }
        #endregion
    };
}
