/*
 * Connects play and replay buttons to the widget's AnimatedController. Play starts the animation
 * named AnimationName. When the controller reports STOPPED, the play button hides and the replay
 * button shows, and replay stops and then plays the same animation. The base PlayerController is
 * built from the same widget and is disposed first.
 */
using System;
using UnityEngine;
using Castle;
using CyleTia.Widgets;

namespace CyleTia.Widgets
{
    public class PlayReplayController : PlayerController, IDisposable
    {
        iPlayReplayWidget_v1 widget;

        public PlayReplayController(iPlayReplayWidget_v1 widget) :
            base(widget)
        {
            this.widget = widget;

            if (this.widget.PlayButton != null)
            {
                // Initial state: play is visible and replay is hidden until the first stop.
                this.widget.PlayButton.Show = true;
                this.widget.PlayButton.onReleaseDelegate += play;
            }
            if (this.widget.ReplayButton != null)
            {
                this.widget.ReplayButton.onReleaseDelegate += replay;
                this.widget.ReplayButton.Show = false;
            }
            if (this.widget.AnimatedController != null)
            {
                this.widget.AnimatedController.OnAnimationStateChange += stateChange;
            }
            else
            {
                Debug.LogError("AnimatedController is null. Why are you using this controller if its null?");
            }
        }

        /// <summary>
        /// The null checks match the constructor's, so only handlers that were attached get
        /// removed.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            if (widget.PlayButton != null)
            {
                widget.PlayButton.onReleaseDelegate -= play;
            }
            if (widget.ReplayButton != null)
            {
                widget.ReplayButton.onReleaseDelegate -= replay;
            }
            
            if (widget.AnimatedController != null)
            {
                widget.AnimatedController.OnAnimationStateChange -= stateChange;
            }
            else
            {
                Debug.LogError("AnimatedController is null. Why are you using this controller if its null?");
            }
        }

        private void play(cuiWindow win)
        {
            if (widget.AnimatedController != null)
            {
                widget.AnimatedController.play(widget.AnimationName);
            }
            // OnPlay fires even when there is no animation controller.
            widget.OnPlay.fire(widget);
        }

        private void replay(cuiWindow win)
        {
            if (widget.AnimatedController != null)
            {
                widget.AnimatedController.stop(widget.AnimationName);
                widget.AnimatedController.play(widget.AnimationName);
                // Unlike play, replay fires OnPlay only when an animation controller exists.
                widget.OnPlay.fire(widget);
            }
        }

        private void stateChange(AnimationController sender, string animationName, cuiAnimatedTexturedWindow.AnimationState state)
        {
            // Any STOPPED notification swaps the buttons, whatever animationName it reports.
            if (state == cuiAnimatedTexturedWindow.AnimationState.STOPPED)
            {
                if (widget.PlayButton != null)
                {
                    widget.PlayButton.Show = false;
                }
                if (widget.ReplayButton != null)
                {
                    widget.ReplayButton.Show = true;
                }
            }
        }
    }
}
