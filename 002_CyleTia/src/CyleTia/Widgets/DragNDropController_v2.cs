/*
 * Drives a DragNDropWidget_v2 in the same general way, but matches data entries to drag windows by
 * window reference or by path relative to TopWindow.Parent, can swap a displaced piece into the
 * dropped piece's previous target, and grades through a replaceable delegate. Drop and reset
 * handlers keep each DragNDropData_v2 entry's droppedPosition in step with the snaps.
 * updateButtons sets the reset and submit buttons and fires OnAllAnswersFilled whenever every drop
 * window is filled. Pretest_SingleAttempt logs the correct count, locks answers and marks the
 * widget done. RetryUntilCorrect logs the attempt count on success or locks correct pieces and
 * resets the others, then updates the correct and incorrect tallies. countCorrect and
 * SetNewEvalMethod are public, so grading can be read and replaced from outside.
 */
using System;
using Castle;
using UnityEngine;

namespace CyleTia.Widgets
{
	public class DragNDropController_v2 : IDisposable
    {
        /// <summary>
        /// Signature of a grading check: given one drag window, it returns whether that window
        /// counts as correct.
        /// </summary>
        public delegate bool EvaluationDelegate(cuiSnappableDraggableWindow sender);
        DragNDropWidget_v2 widget;
        /// <summary>
        /// Set to evaluateRightWrong in the constructor and replaceable through SetNewEvalMethod.
        /// </summary>
        EvaluationDelegate EvaluationEvent;

        public DragNDropController_v2(DragNDropWidget_v2 widget)
        {
            this.widget = widget;
            this.widget.OnDrag += HandleOnDrag;
            this.widget.OnDrop += HandleOnDrop;
            this.widget.OnReset += HandleOnReset;
            this.widget.OnSubmit += HandleOnSubmit;
            this.widget.OnLoad += HandleOnLoad;

            if (this.widget.LockAnswers)
            {
                this.widget.ShowSubmitButton = false;
                this.widget.ShowResetButton = false;
            }
            else
                updateButtons();

            EvaluationEvent = evaluateRightWrong;
        }

        public void Dispose()
        {
            widget.OnDrag -= HandleOnDrag;
            widget.OnDrop -= HandleOnDrop;
            widget.OnReset -= HandleOnReset;
            widget.OnSubmit -= HandleOnSubmit;
            widget.OnLoad -= HandleOnLoad;
        }

		/// <summary>
		/// Reset shows once any drop window is filled, submit only when none are unfilled, and
		/// neither shows while locked. OnAllAnswersFilled fires on every call that finds zero
		/// unfilled, so it can fire again on later drops, resets and submits.
		/// </summary>
		private void updateButtons()
		{
            int unfilled = countUnfilledDropPositions(widget);
            widget.ShowResetButton = unfilled < widget.dropWindows.Count && !widget.LockAnswers;
            widget.ShowSubmitButton = unfilled == 0 && !widget.LockAnswers;
            if(unfilled == 0)
                widget.OnAllAnswersFilled.fire(widget);
		}

        private void HandleOnDrag(DragNDropWidget_v2 sender, cuiDraggableWindow snapper)
        {
        }
		
		private void HandleOnDrop(DragNDropWidget_v2 sender, cuiSnappableDraggableWindow snapper)
		{
            widget.ShowIncorrectWindow = false;

            //Switch AND Snapped
            if (snapper.SnappedTo != null)
            {                
                 for (int i = 0; i < sender.dragWindows.Count; i++)
                 {
                    //If it isn't the current window AND it is attached to the same drop window
                    if (sender.dragWindows[i] != snapper && sender.dragWindows[i].SnappedTo == snapper.SnappedTo)
                    {
                        // A different, unlocked drag window already occupies this target, so it is
                        // either swapped into the dropped window's previous target or sent back to
                        // its start.
                        if(!sender.dragWindows[i].locked)
                        {
                            if(sender.SwitchButtonsOnDrop)
                            {
                                //Reset
                                int index = 0;
                                // Finds snapper's data entry. Its droppedPosition still names the
                                // target snapper came from, because it is overwritten only further
                                // down in this method.
                                for (index = 0; index < widget.Data.Count; index++)
                                {
                                    if(widget.Data[index].DragWindowPath.Window == snapper)
                                    {
                                        break;
                                    }
                                }

                                // Example: A is on X and B is on Y; B is dropped onto X, so A
                                // moves to Y. If B came from its start position (null position, no
                                // matching destination), A is reset instead.
                                var destEntry = sender.SnapDestinations.Find(x => x.Window.Name == widget.Data[index].droppedPosition);
                                //move the replacement button
                                if (destEntry != null)
                                    sender.dragWindows[i].setSnapPos(destEntry.Window);
                                else
                                    sender.dragWindows[i].reset();
                                
                                // The displaced window inherits snapper's old position in the
                                // data, which is null when snapper came from its start.
                                sender.Data.Find(x => x.DragWindowPath.Window.Name == sender.dragWindows[i].Name).droppedPosition = widget.Data[index].droppedPosition;
                            }
                            else
                            {
                                //Reset
                                foreach (DragNDropData_v2 data in widget.Data)
                                {
                                    if (data.DragWindowPath.Window == sender.dragWindows[i])
                                    {
                                        data.droppedPosition = null;
                                    }
                                }
                                sender.dragWindows[i].reset();                                         
                            }                         
                        }
                        else //Or do we reset the one we snapped?
                        {
                            // A locked occupant keeps its place and the dropped window is sent
                            // back.
                            snapper.reset();                            
                        }
                    }
                }

                // Checked again because the loop may have reset snapper; only a window that is
                // still snapped records its target's name.
                if (snapper.SnappedTo != null)
                {
                    for(int i = 0; i < widget.Data.Count; i++)
                    {
                        if (widget.Data[i].DragWindowPath.Window == snapper)
                        {
                            widget.Data[i].droppedPosition = snapper.SnappedTo.Name;
                        }
                    }
                }
            }
            else //Nah
            {
                // Entries are matched by relative path string from TopWindow.Parent here, while
                // the snapped branch compares window references.
                foreach (DragNDropData_v2 data in sender.Data)
                {
                    if (data.DragWindowPath.str == widget.TopWindow.Parent.getPathToAnyRelative(snapper))
                    {
                        data.droppedPosition = null;
                    }
                }
            }
            updateButtons();
		}

        /// <summary>
        /// Only snaps onto windows in dropWindows count, so a drag on any other destination fills
        /// nothing. E.g. 3 drop windows with 2 drags on them and 1 elsewhere gives 1.
        /// </summary>
        public static int countUnfilledDropPositions(DragNDropWidget_v2 sender)
        {
            int stillNeedToFill = sender.dropWindows.Count;

            for(int i = 0; i < sender.dragWindows.Count; i++)
            {
                if (sender.dragWindows[i].SnappedTo != null && sender.dropWindows.Contains(sender.dragWindows[i].SnappedTo))
                {
                    stillNeedToFill--;
                }
            }
            return stillNeedToFill;
        }
		
		private void HandleOnReset(DragNDropWidget_v2 sender)
		{
            widget.ShowResetButton = false;
            for (int i = 0; i < widget.dragWindows.Count; i++)
            {
                if (!widget.dragWindows[i].locked)
                {
                    widget.dragWindows[i].reset();
                    // List.Find returns null when no entry matches; the resulting exception is
                    // swallowed so the remaining windows still reset.
                    try
                    {
                        DragNDropData_v2 dragData = widget.Data.Find(x => x.DragWindowPath.Window == widget.dragWindows[i]);
                        dragData.droppedPosition = null;
                        dragData.locked = false;
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            widget.ShowIncorrectWindow = false;
            sender.ShowSubmitButton = false;
            updateButtons();
		}

        private void HandleOnLoad(DragNDropWidget_v2 sender)
        {

        }

        private void HandleOnSubmit(DragNDropWidget_v2 sender)
        {
            widget.NumberOfAttempts++;

            widget.ShowSubmitButton = false;
            widget.ShowResetButton = false;

            int correctCount = countCorrect();

            // The correct count is logged once before the result is shown and the widget is marked
            // done; no retry follows because answers are locked.
            if (sender.mode == DragNDropWidget_v2.Mode.Pretest_SingleAttempt)
            {
                //Lock, Show, Hide and set (f -> )done
                sender.LockAnswers = true;

                widget.ShowSubmitButton = false;
                widget.ShowResetButton = false;

                widget.Assessment.MetricValue = correctCount.ToString();

                if (widget.Assessment.RubricID == string.Empty)
                {
                    Debug.LogError("ERROR! DnDWidget does not have a RubricID defined");
                }

                cmManager.AddEvent(cmEvent.makeEvent(widget.Assessment.RubricID, cmEvent.EventClass.USER_CHOICE, cmEvent.EventPriority.MID, cmEvent.EventInstance.INSTANCE, string.Empty, widget.Assessment.MetricValue));

                widget.ShowCorrectWindow = (correctCount == widget.dragWindows.Count);
                widget.ShowIncorrectWindow = !(correctCount == widget.dragWindows.Count);
                widget.setDone();
            }
            //This behavior actually should only be used by the student mode, but I think it's prudent to add it here, that way they can't set or unset the mode
            //widthout also using the Controller that implements that particular mode
            else if (sender.mode == DragNDropWidget_v2.Mode.RetryUntilCorrect)
            {
                //Oh, they got it right, how exciting! 
                if (correctCount == widget.dragWindows.Count || correctCount == widget.dropWindows.Count)
                {
                    sender.LockAnswers = true;

                    // The metric is the number of submits it took, e.g. "2" after one wrong try.
                    widget.Assessment.MetricValue = widget.NumberOfAttempts.ToString();

                    if (widget.Assessment.RubricID == string.Empty)
                    {
                        Debug.LogError("ERROR! DnDWidget does not have a RubricID defined");
                    }

                    cmEvent tempEvent = cmEvent.makeEvent(widget.Assessment.RubricID, cmEvent.EventClass.USER_CHOICE, cmEvent.EventPriority.MID, cmEvent.EventInstance.INSTANCE, string.Empty, widget.Assessment.MetricValue);

                    cmManager.AddEvent(tempEvent);

                    widget.ShowCorrectWindow = true;
                    widget.ShowIncorrectWindow = false;

                    widget.ShowSubmitButton = false;
                    widget.ShowResetButton = false;
					widget.setDone();
                }
                //Nope, ya missed
                else
                {
                    Debug.Log("Retry until complete REPEAT");
                    foreach(cuiSnappableDraggableWindow drag in widget.dragWindows)
                    {
                        // A piece is reset if the grader rejects it or its entry lists no correct
                        // paths, but only when AllowResetPositionOnGrade is set and the piece is
                        // unlocked; locked pieces are never moved here.
                        if (!EvaluationEvent(drag) || !possibleCorrectAnswer(drag))
                        {
                            if (widget.AllowResetPositionOnGrade && !drag.locked)
                            {
                                drag.reset();
                                try
                                {
                                    DragNDropData_v2 dragData = widget.Data.Find(x => x.DragWindowPath.Window == drag);
                                    dragData.droppedPosition = null;
                                    dragData.locked = false;
                                }catch(Exception)
                                {
                                }
                            }
                        }
                        else
                        {
                            // Correct pieces lock both the window and its entry, so later resets
                            // skip them and a drop onto them sends the dropped piece back.
                            drag.locked = true;
                            try
                            {
                                DragNDropData_v2 dragData = widget.Data.Find(x => x.DragWindowPath.Window == drag);
                                dragData.locked = true;
                            }catch(Exception)
                            {
                            }                   
                        }
                    }
                    widget.ShowIncorrectWindow = true;
                }

                // Tallies assume one answer per drag window, e.g. 3 of 4 correct shows 3 and 1;
                // they and the buttons are updated only in this mode.
                widget.CorrectTally.RawValue = correctCount.ToString();
                widget.IncorrectTally.RawValue = (widget.dragWindows.Count - correctCount).ToString();

                updateButtons();
            }
        }

        public int countCorrect()
        {
            int correctCount = 0;

            foreach (cuiSnappableDraggableWindow wind in widget.dragWindows)
            {
                if (EvaluationEvent != null && EvaluationEvent(wind))
                {
                    correctCount++;
                }
            } 
            return correctCount;
        }

        /// <summary>
        /// Replaces the rule used by countCorrect and by the retry branch of submit; with null,
        /// countCorrect returns 0.
        /// </summary>
        public void SetNewEvalMethod(EvaluationDelegate method)
        {
            EvaluationEvent = method;
        }

        /// <summary>
        /// Finds the entry whose DragWindowPath string equals the window's path relative to
        /// TopWindow.Parent, then checks whether the target's relative path is among
        /// correctDropPaths. Unsnapped windows and windows without a matching entry are wrong.
        /// </summary>
        bool evaluateRightWrong(cuiSnappableDraggableWindow drag)
        {
             foreach (DragNDropData_v2 data in widget.Data)
             {
                 if (data.DragWindowPath.str == widget.TopWindow.Parent.getPathToAnyRelative(drag))
                 {
                     if (data.correctDropPaths != null && drag.SnappedTo != null)
                     {
                        return data.correctDropPaths.Exists(path => path.str == widget.TopWindow.Parent.getPathToAnyRelative(drag.SnappedTo));
                     }
                 }
             }
            return false;
        }

        //This can be used for dragging up puzzle pieces, 
        bool possibleCorrectAnswer(cuiSnappableDraggableWindow drag)
        {
            foreach (DragNDropData_v2 data in widget.Data)
            {
                if (data.DragWindowPath.str == widget.TopWindow.Parent.getPathToAnyRelative(drag))
                {
                    return (data.correctDropPaths != null && data.correctDropPaths.Count > 0);
                }
            }
            return false;
        }

		private class DragNDropGrade
		{
            public DragNDropData data;
		}
	}
}
