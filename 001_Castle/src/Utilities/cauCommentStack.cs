/*
 * Stacks overlapping comment windows into a column anchored at a fixed screen position. Each added
 * window is linked to the one before it by a relative-position styler with a (0, 1.01)
 * width/height factor. When any window in the stack raises its show event, it is removed and every
 * styler and the running animation are torn down. On the next update of the new first window, that
 * window is animated to the anchor over half a second and the links are rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Castle.Units;

namespace Castle.Utilities {
    public class cauCommentStack {
        private Vector2i screenPos;
        private List<cuiStylerRelativeTo> stylerList = new List<cuiStylerRelativeTo>();
        private List<cuiWindow> list = new List<cuiWindow>();
        private cuiWindowAnimation topAnimation;

        public cauCommentStack(Vector2i screenPos) {
            this.screenPos = screenPos;
        }

        public void addWindow(cuiWindow window) {
            list.Add(window);
            // Any show event from the window triggers removal, whether it reports showing or
            // hiding, because onWindowFade ignores the flag.
            window.OnShowEvent += onWindowFade;
            if(list.Count > 1) {
                setRelativeTo(list.Count - 1, list.Count - 2);
            }
        }

        public bool hasWindow(cuiWindow window) {
            return list.Contains(window);
        }

        public bool doesWindowOverlap(cuiWindow window) {
            foreach(cuiWindow existingWindow in list) {
                if(existingWindow.isWindowOverlap(window)) {
                    return true;
                }
            }
            return false;
        }

        public bool isEmpty() {
            return list.Count == 0;
        }

        protected void onWindowFade(cuiWindow window, bool show) {
            foreach(cuiStylerRelativeTo styler in stylerList) {
                styler.destroy();
            }
            stylerList.Clear();
            if(topAnimation != null) {
                topAnimation.stop(string.Empty);
                topAnimation = null;
            }
            list.Remove(window);
            // Animation waits for the new first window's next update; applyUpdates unhooks itself,
            // so it runs once per removal.
            if(list.Count > 0) {
                list[0].OnWindowUpdateEvent += applyUpdates;
            }
        }

        protected void applyUpdates(cuiWindow sender) {
            sender.OnWindowUpdateEvent -= applyUpdates;
            if(list.Count > 0) {
                topAnimation = new cuiWindowAnimation(list[0]);
                topAnimation.addKey(new cuiWindowAnimation.AnimationKey(0.000f, true, list[0].Pos, list[0].Size, cuiWindowAnimation.AnimationKey.MODE.NONE));
                // The end key turns the anchor into the window's parent coordinates, e.g. anchor
                // (400, 100) with the parent at screen (50, 20) gives Pos (350, 80).
                topAnimation.addKey(new cuiWindowAnimation.AnimationKey(0.500f, true, screenPos - list[0].Parent.ScreenPos, list[0].Size, cuiWindowAnimation.AnimationKey.MODE.NONE));
                topAnimation.play(string.Empty);

                // Links are rebuilt pairwise so window i+1 follows window i; with three windows
                // this creates links (1,0) and (2,1).
                for(int i = 0; i + 1 < list.Count; ++i) {
                    setRelativeTo(i + 1, i);
                }
            }
        }

        protected void setRelativeTo(int target, int source) {
            cuiStylerRelativeTo style = new cuiStylerRelativeTo();
            style.setPos(cuiStylerRelativeTo.RelativeOptions.WIDTHHEIGHT, new Vector2f(0, 1.01f));
            style.Target = list[target];
            style.Source = list[source];
            stylerList.Add(style);
        }

        protected void onAnimationDone(cuiWindow sender) {
            if(topAnimation != null) {
                topAnimation.stop(string.Empty);
                topAnimation = null;
            }
        }
    }
}
