/*
 * Routes each new comment window to the first existing stack it overlaps, or else starts a new
 * stack anchored at the window's own position. Empty stacks met before a match are removed during
 * the scan, which walks a copy so the removals do not disturb enumeration.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Castle.Utilities {
    public class cauCommentStackManager {
        private List<cauCommentStack> commentStackList = new List<cauCommentStack>();

        public cauCommentStackManager() {
        }

        public void sortComment(cuiWindow window) {
            if(window == null) {
                return;
            }
            List<cauCommentStack> copyOfList = new List<cauCommentStack>(commentStackList);
            foreach(cauCommentStack stack in copyOfList) {
                if(stack.doesWindowOverlap(window)) {
                    stack.addWindow(window);
                    return;
                }
                else if(stack.isEmpty()) {
                    commentStackList.Remove(stack);
                }
            }
            cauCommentStack newStack = new cauCommentStack(window.Pos);
            newStack.addWindow(window);
            commentStackList.Add(newStack);
        }
    }
}
