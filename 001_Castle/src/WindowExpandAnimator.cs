/*
 * Animates a window opening or closing by keyframing its relative position and size between a thin
 * or tiny collapsed rectangle and its original one. One styler animation drives the window and one
 * drives each text control inside it. Assigning Target snapshots the window's rectangle and
 * coordinate modes and each label's region and visibility, and AnimateShow and AnimateHide build
 * their keys from that snapshot. Labels do not move; their stylers only keep them hidden while the
 * box changes. When the box animation ends, the coordinate modes and label regions are restored
 * and OnStop fires; subclasses only choose the mode.
 */
using Castle.Units;
using System;
using System.Collections.Generic;

namespace Castle
{
    public abstract class ExpandWindowAnimator : WindowShowAnimationController, AnimationController, IDisposable
    {
        public enum ExpandMode
        {
            TOPLEFT_BOTTOMRIGHT,
            RIGHT_LEFT,
            CENTER_OUT,
            LEFT_RIGHT,
            TOP_DOWN,
        }

        /// <summary>
        /// Chooses the collapsed shape and is read on each AnimateShow or AnimateHide call;
        /// defaults to TOPLEFT_BOTTOMRIGHT, the first enum value.
        /// </summary>
        public ExpandMode Mode;

        public const string Animation_Show = "AnimateShow";
        public const string Animation_Hide = "AnimateHide";

        private cuiWindow target;
        private cuiStylerAnimation animBox;
        /// <summary>
        /// animTexts, labels, origWindowRegion and origShowLabels are parallel lists: index i in
        /// each refers to the same text control.
        /// </summary>
        private List<cuiStylerAnimation> animTexts = new List<cuiStylerAnimation>();

        private Vector2f origSize, origPos;
        private cuiWindow.Coordinates origPosCoord, origSizeCoord;
        private List<cuiTextControl> labels = new List<cuiTextControl>();
        private List<WindowRegion> origWindowRegion = new List<WindowRegion>();
        private List<bool> origShowLabels = new List<bool>();

        public ExpandWindowAnimator()
        {
            this.animBox = new cuiStylerAnimation();
            // Only the box styler reports the end of an animation; the label stylers are not
            // observed.
            this.animBox.OnAnimationEnd += OnAnimationEnd;
            this.animBox.Speed = 5.0f;
        }

        public void Dispose()
        {
            // Detaches the box styler and destroys the label stylers; does nothing once Target is
            // null, and labels keep whatever visibility the last animation left.
            if (target != null)
            {
                target.removeStyler(animBox);
                for (int i = 0; i < animTexts.Count; ++i)
                {
                    animTexts[i].destroy();
                }

                this.target = null;
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool AutoPlay { get { return false; } set { } }
        public bool PlayAll { get { return false; } set { } }

        /// <summary>
        /// These animation properties forward to the box styler's animation, so they describe the
        /// window, not the labels.
        /// </summary>
        public bool Loop { get { return animBox.Loop; } set { animBox.Loop = value; } }

        public float Progress { get { return animBox.animation.Progress; } }

        [System.Xml.Serialization.XmlIgnore]
        public cuiAnimatedTexturedWindow.AnimationState State { get { return animBox.animation.State; } }

        [System.Xml.Serialization.XmlIgnore]
        public Generics.ObservableEvent onAnimationLoopDelegate { get { return animBox.animation.onAnimationLoopDelegate; } set { animBox.animation.onAnimationLoopDelegate = value; } }

        [System.Xml.Serialization.XmlIgnore]
        public Generics.ObservableEvent<AnimationController, string, cuiAnimatedTexturedWindow.AnimationState> OnAnimationStateChange { get { return animBox.animation.OnAnimationStateChange; } set { animBox.animation.OnAnimationStateChange = value; } }

        [System.Xml.Serialization.XmlIgnore]
        public Generics.ObservableEvent<AnimationController, string> OnStop { get { return animBox.animation.OnStop; } set { animBox.animation.OnStop = value; } }
        public void play(string animation)
        {
            // Dispatches on the two animation names; any other name, including null, throws.
            if (ExpandWindowAnimator.Animation_Show == animation)
            {
                AnimateShow();
            }
            else if (ExpandWindowAnimator.Animation_Hide == animation)
            {
                AnimateHide();
            }
            else
            {
                throw new System.Exception("Unknown param animation: [" + animation + "]. Support Animations [AnimateShow, AnimateHide]");
            }
        }
        public void pause(string animation)
        {
            animBox.animation.pause(animation);
        }
        public void stop(string animation)
        {
            animBox.animation.stop(animation);
        }
        public void reset()
        {
            // Re-applies the keys built by the last AnimateShow or AnimateHide.
            animBox.apply();
        }

        [System.Xml.Serialization.XmlIgnore]
        public cuiWindow Target
        {
            get { return target; }
            set
            {
                // Clearing a set target destroys the label stylers and detaches the box styler
                // before the reference is dropped.
                if (target != null && value == null)
                {
                    for (int i = 0; i < animTexts.Count; ++i)
                    {
                        animTexts[i].destroy();
                    }
                    animTexts.Clear();
                    target.removeStyler(animBox);
                }

                target = value;

                if (target != null)
                {
                    // Label stylers are rebuilt from scratch, so stylers from an earlier target
                    // are dropped without destroy() unless the target was set to null first.
                    labels = target.getAllSubWindowsByType<cuiTextControl>();
                    animTexts.Clear();
                    origShowLabels.Clear();
                    origWindowRegion.Clear();
                    for (int i = 0; i < labels.Count; ++i)
                    {
                        animTexts.Add(new cuiStylerAnimation());
                        animTexts[i].Speed = 5.0f;
                        origShowLabels.Add(labels[i].Show);
                        origWindowRegion.Add(labels[i].WindowRegion);
                    }

                    // Every later key is built from this snapshot; moving or resizing the window
                    // afterwards is not picked up until Target is assigned again.
                    this.origPos = target.RelativePos;
                    this.origSize = target.RelativeSize;
                    this.origPosCoord = target.PositionCoordinates;
                    this.origSizeCoord = target.SizeCoordinates;
                }
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public float Speed { get { return this.animBox.Speed; } set { this.animBox.Speed = value; } }

        public void AnimateShow()
        {
            if (Target == null) { throw new System.Exception("PopoutWindowAnimator.TopWindow must be not be NULL  before AnimateHide()"); }

            // Keys the box from a collapsed rectangle at key 0 to the saved one at key 1, with the
            // visibility flag true at both.
            animBox.clearAllKeys();
            animBox.Target = Target;
            animBox.Speed = 5.0f;
            if (Mode == ExpandMode.TOPLEFT_BOTTOMRIGHT)
            {
                // A 0.01 by 0.01 box, shifted right of the saved corner by the constant, grows to
                // full size.
                animBox.addRelativeKey(0, true, this.origPos + new Vector2f(0.188, 0), new Vector2f(0.01, 0.01), cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
                animBox.addRelativeKey(1, true, this.origPos, this.origSize, cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
            }
            else if (Mode == ExpandMode.RIGHT_LEFT)
            {
                // A 0.01-wide, full-height strip at the right edge widens leftward: pos.x 0.2 with
                // width 0.5 starts at x 0.69.
                animBox.addRelativeKey(0, true, new Vector2f(this.origPos.x + this.origSize.x - 0.01f, this.origPos.y), new Vector2f(0.01f, this.origSize.y), cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
                animBox.addRelativeKey(1, true, this.origPos, this.origSize, cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
            }
            else if (Mode == ExpandMode.LEFT_RIGHT)
            {
                // A 0.01-wide, full-height strip at the saved left edge widens rightward.
                animBox.addRelativeKey(0, true, this.origPos, new Vector2f(0.01f, this.origSize.y), cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
                animBox.addRelativeKey(1, true, this.origPos, this.origSize, cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
            }
            else if (Mode == ExpandMode.TOP_DOWN)
            {
                // A 0.01-tall, full-width strip at the top grows downward.
                animBox.addRelativeKey(0, true, this.origPos, new Vector2f(this.origSize.x, 0.01f), cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
                animBox.addRelativeKey(1, true, this.origPos, this.origSize, cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
            }
            else if (Mode == ExpandMode.CENTER_OUT)
            {
                // Starts as a 0.01 square whose corner sits at the centre: pos (0.2, 0.1) and size
                // (0.6, 0.4) start at (0.5, 0.3).
                animBox.addRelativeKey(0, true, new Vector2f(this.origPos.x + 0.5f * this.origSize.x, this.origPos.y + 0.5f * this.origSize.y), new Vector2f(0.01, 0.01), cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
                animBox.addRelativeKey(1, true, this.origPos, this.origSize, cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
            }
            animBox.apply();

            for (int i = 0; i < animTexts.Count; ++i)
            {
                animTexts[i].clearAllKeys();
                animTexts[i].Target = labels[i];
                animTexts[i].Speed = 5.0f;
                // Labels stay in their saved region; key 0 hides them while the box grows, and key
                // 1 restores each label's saved visibility.
                animTexts[i].addRelativeKey(0, false, origWindowRegion[i].RelativePos, origWindowRegion[i].RelativeSize, cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
                animTexts[i].addRelativeKey(1, origShowLabels[i], origWindowRegion[i].RelativePos, origWindowRegion[i].RelativeSize, cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
                animTexts[i].apply();
            }
        }

        /// <summary>
        /// Does nothing while the window is hidden. Otherwise it reverses the show keys:
        /// key 0 keeps the current visibility at full size, key 1 hides it at the collapsed size.
        /// </summary>
        public void AnimateHide()
        {
            if (Target == null) { throw new System.Exception("PopoutWindowAnimator.TopWindow must be not be NULL before AnimateHide()"); }
            if (Target.Show)
            {
                animBox.clearAllKeys();
                animBox.Target = Target;
                animBox.Speed = 5.0f;
                if (Mode == ExpandMode.TOPLEFT_BOTTOMRIGHT)
                {
                    animBox.addRelativeKey(0, Target.Show, this.origPos, this.origSize, cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
                    animBox.addRelativeKey(1, false, this.origPos + new Vector2f(0.188, 0), new Vector2f(0.01, 0.01), cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
                }
                else if (Mode == ExpandMode.RIGHT_LEFT)
                {
                    animBox.addRelativeKey(0, Target.Show, this.origPos, this.origSize, cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
                    animBox.addRelativeKey(1, false, new Vector2f(this.origPos.x + this.origSize.x - 0.01f, this.origPos.y), new Vector2f(0.01f, this.origSize.y), cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
                }
                else if (Mode == ExpandMode.LEFT_RIGHT)
                {
                    animBox.addRelativeKey(0, Target.Show, this.origPos, this.origSize, cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
                    animBox.addRelativeKey(1, false, this.origPos, new Vector2f(0.01f, this.origSize.y), cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
                }
                else if (Mode == ExpandMode.TOP_DOWN)
                {
                    animBox.addRelativeKey(0, Target.Show, this.origPos, this.origSize, cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
                    animBox.addRelativeKey(1, false, this.origPos, new Vector2f(this.origSize.x, 0.01f), cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
                }
                else if (Mode == ExpandMode.CENTER_OUT)
                {
                    animBox.addRelativeKey(0, Target.Show, this.origPos, this.origSize, cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
                    // Same centre point as AnimateShow, computed with vector arithmetic.
                    animBox.addRelativeKey(1, false, this.origPos + 0.5f * this.origSize, new Vector2f(0.01, 0.01), cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
                }
                // Key 2 leaves the hidden window back at its saved rectangle once the collapse has
                // played.
                animBox.addRelativeKey(2, false, this.origPos, this.origSize, cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
                animBox.apply();

                for (int i = 0; i < animTexts.Count; ++i)
                {
                    animTexts[i].Target = labels[i];
                    // Labels are hidden at once, before the box starts shrinking, and both of
                    // their keys keep them hidden.
                    animTexts[i].Target.Show = false;
                    animTexts[i].clearAllKeys();
                    animTexts[i].Target = labels[i];
                    animTexts[i].Speed = 5.0f;
                    animTexts[i].addRelativeKey(0, false, origWindowRegion[i].RelativePos, origWindowRegion[i].RelativeSize, cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
                    animTexts[i].addRelativeKey(1, false, origWindowRegion[i].RelativePos, origWindowRegion[i].RelativeSize, cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
                    animTexts[i].apply();
                }
            }
        }

        protected void OnAnimationEnd(cuiWindow sender = null)
        {
            if (this.Target != null)
            {
                // Restores the coordinate modes saved when Target was assigned.
                this.Target.PositionCoordinates = this.origPosCoord;
                this.Target.SizeCoordinates = this.origSizeCoord;

                if (Target.Show)
                {
                    // After a show, each scrolling child recalculates its scroll size, and its
                    // scroll position is moved by one in y.
                    List<cuiScrollingWindow> scrollingWindows = Target.getAllSubWindowsByType<cuiScrollingWindow>();
                    for (int i = 0; i < scrollingWindows.Count; ++i)
                    {
                        scrollingWindows[i].calculateScrollSize();
                        scrollingWindows[i].ScrollPos = new Vector2i(scrollingWindows[i].ScrollPos.x, scrollingWindows[i].ScrollPos.y + 1);
                    }
                }

            }

            for (int i = 0; i < labels.Count; ++i)
            {
                // Label regions are restored whether or not Target is set; visibility stays as the
                // label keys left it.
                labels[i].setWindowRegion(origWindowRegion[i]);
            }

            // Fires through the box animation's OnStop with an empty animation name.
            this.OnStop.fire(this, String.Empty);
        }

        /// <summary>
        /// Restores both the saved region and the saved visibility of every label; OnAnimationEnd
        /// restores only the region.
        /// </summary>
        public void end()
        {
            for (int i = 0; i < labels.Count; ++i)
            {
                labels[i].setWindowRegion(origWindowRegion[i]);
                labels[i].Show = origShowLabels[i];
            }
        }
    }

    /// <summary>
    /// Each subclass only fixes Mode in its constructor.
    /// </summary>
    public class ExpandTopLeft_BottomRightWindowAnimator : ExpandWindowAnimator
    {
        public ExpandTopLeft_BottomRightWindowAnimator() { Mode = ExpandMode.TOPLEFT_BOTTOMRIGHT; }
    }

    public class ExpandLeft_RightWindowAnimator : ExpandWindowAnimator
    {
        public ExpandLeft_RightWindowAnimator() { Mode = ExpandMode.LEFT_RIGHT; }
    }

    public class ExpandTop_DownWindowAnimator : ExpandWindowAnimator
    {
        public ExpandTop_DownWindowAnimator() { Mode = ExpandMode.TOP_DOWN; }
    }

    public class ExpandRight_LeftWindowAnimator : ExpandWindowAnimator
    {
        public ExpandRight_LeftWindowAnimator() { Mode = ExpandMode.RIGHT_LEFT; }
    }

    public class ExpandCenter_OutWindowAnimator : ExpandWindowAnimator
    {
        public ExpandCenter_OutWindowAnimator() { Mode = ExpandMode.CENTER_OUT; }
    }
}
