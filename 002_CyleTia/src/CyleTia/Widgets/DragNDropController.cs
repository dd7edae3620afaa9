/*
 * Drives a DragNDropWidget by listening for its drop, reset, submit and load events. It keeps each
 * DragNDropData entry's droppedPosition in step with where the matching drag window is snapped,
 * matching entries to windows by name. It shows or hides the reset and submit buttons from how
 * many drop windows remain unfilled. On submit every drag window is graded against its entry's
 * correctDropNames: Pretest_SingleAttempt locks answers, logs the correct count and marks the
 * widget done, while Student mode either logs the attempt count on a full score or locks the right
 * pieces and optionally resets the wrong ones. Handlers are attached in the constructor and
 * removed in Dispose.
 */
using System;
using UnityEngine;
using Castle;

namespace CyleTia.Widgets
{
	public class DragNDropController : IDisposable
	{
        DragNDropWidget widget;
        public DragNDropController(DragNDropWidget widget)
        {
            this.widget = widget;
            this.widget.OnDrop += HandleOnDrop;
            this.widget.OnReset += HandleOnReset;
            this.widget.OnSubmit += HandleOnSubmit;
            this.widget.OnLoad += HandleOnLoad;

            // If answers are already locked when the controller is built, both buttons stay
            // hidden; otherwise their state is computed from the current snaps.
            if (this.widget.LockAnswers)
            {
                this.widget.ShowSubmitButton = false;
                this.widget.ShowResetButton = false;
            }
            else
                updateButtons();
        }

        public void Dispose()
        {
            widget.OnDrop -= HandleOnDrop;
            widget.OnReset -= HandleOnReset;
            widget.OnSubmit -= HandleOnSubmit;
            widget.OnLoad -= HandleOnLoad;
        }

		/// <summary>
		/// Reset shows once at least one drop window counts as filled, submit only when none
		/// remain, and neither shows while answers are locked. E.g. 3 drop windows with 1 snapped
		/// drag gives unfilled = 2, so reset is shown and submit is hidden.
		/// </summary>
		private void updateButtons()
		{
            int unfilled = countUnfilledDropPositions(widget);
            widget.ShowResetButton = unfilled < widget.dropWindows.Count && !widget.LockAnswers;
            widget.ShowSubmitButton = unfilled == 0 && !widget.LockAnswers;
		}
		
		private void HandleOnDrop(DragNDropWidget sender, cuiSnappableDraggableWindow snapper)
		{
            widget.ShowIncorrectWindow = false;

            //Snapped
            if (snapper.SnappedTo != null)
            {                
                 for (int i = 0; i < sender.dragWindows.Count; i++)
                 {
                    if (sender.dragWindows[i] != snapper && sender.dragWindows[i].SnappedTo == snapper.SnappedTo)
                    {
                        //Do we lock and reset on drop?
                        if (!sender.dragWindows[i].locked)
                        {
                            // The displaced window's data entries are found by name and their
                            // position is cleared before the window itself is reset.
                            foreach (DragNDropData data in widget.Data)
                            {
                                if (data.DragWindowName == sender.dragWindows[i].Name)
                                {
                                    data.droppedPosition = null;
                                }
                            }
                            sender.dragWindows[i].reset();
                        }
                        else //Or do we reset the one we snapped?
                        {
                            snapper.reset();                            
                        }
                    }
                }

                // Checked again because the loop may have called snapper.reset(); a target name is
                // recorded only if snapper is still snapped.
                if (snapper.SnappedTo != null)
                {
                    foreach (DragNDropData data in widget.Data)
                    {
                        if (data.DragWindowName == snapper.Name)
                        {
                            data.droppedPosition = snapper.SnappedTo.Name;
                        }
                    }
                }
            }
            else //Nah
            {
                // Dropped away from any target, so every data entry for this window loses its
                // recorded position.
                foreach (DragNDropData data in sender.Data)
                {
                    if (data.DragWindowName == snapper.Name)
                    {
                        data.droppedPosition = null;
                    }
                }
            }
            updateButtons();
		}

        /// <summary>
        /// Starts from the number of drop windows and subtracts one for each drag window snapped
        /// anywhere. E.g. 4 drop windows and 3 snapped drags gives 1; callers treat only 0 as
        /// complete.
        /// </summary>
        public static int countUnfilledDropPositions(DragNDropWidget sender)
        {
            int stillNeedToFill = sender.dropWindows.Count;
            for(int i = 0; i < sender.dragWindows.Count; i++)
            {
                if(sender.dragWindows[i].SnappedTo != null)
                {
                    stillNeedToFill--;
                }
            }
            return stillNeedToFill;
        }
		
		/// <summary>
		/// Unlocked drag windows go back to their start and their entries are cleared, while locked
		/// ones keep their place. Data is indexed by the drag window's position, so this relies on
		/// Data listing entries in the same order as dragWindows.
		/// </summary>
		private void HandleOnReset(DragNDropWidget sender)
		{
            widget.ShowResetButton = false;
            for (int i = 0; i < widget.dragWindows.Count; i++)
            {
                if (!widget.dragWindows[i].locked)
                {
                    widget.dragWindows[i].reset();                    
                    widget.Data[i].droppedPosition = null;
                    widget.Data[i].locked = false;
                }
            }
            widget.ShowIncorrectWindow = false;
            sender.ShowSubmitButton = false;
            updateButtons();
		}

        private void HandleOnLoad(DragNDropWidget sender)
        {

        }

        private void HandleOnSubmit(DragNDropWidget sender)
        {
            Debug.Log("DnD.HandleOnSubmit");
            // Every submit is counted; in Student mode this count becomes the logged metric once
            // all pieces are right.
            widget.NumberOfAttempts++;

            widget.ShowSubmitButton = false;
            widget.ShowResetButton = false;

            int correctCount = countCorrect();
            if (sender.mode == DragNDropWidget.Mode.Pretest_SingleAttempt)
            {
                //Lock, Show, Hide and set (f -> )done
                sender.LockAnswers = true;

                widget.ShowSubmitButton = false;
                widget.ShowResetButton = false;
                // Counted as correct only when every drag window is on an accepted target, e.g. 3
                // of 4 right shows the incorrect window.
                widget.ShowCorrectWindow = (correctCount == widget.dragWindows.Count);
                widget.ShowIncorrectWindow = !(correctCount == widget.dragWindows.Count);


                widget.Assessment.MetricValue = correctCount.ToString();

                // An empty RubricID is only logged as an error; the event is still sent with it.
                if (widget.Assessment.RubricID == string.Empty)
                {
                    Debug.LogError("ERROR! DnDWidget does not have a RubricID defined");
                }

                cmManager.AddEvent(cmEvent.makeEvent(widget.Assessment.RubricID, cmEvent.EventClass.USER_CHOICE, cmEvent.EventPriority.MID, cmEvent.EventInstance.INSTANCE, string.Empty, widget.Assessment.MetricValue));
                widget.setDone();
            }
            //This behavior actually should only be used by the student mode, but I think it's prudent to add it here, that way they can't set or unset the mode
            //widthout also using the Controller that implements that particular mode
            else if (sender.mode == DragNDropWidget.Mode.Student)
            {
                //Oh, they got it right, how exciting! 
                if (correctCount == widget.dragWindows.Count)
                {
                    widget.ShowCorrectWindow = true;
                    widget.ShowIncorrectWindow = false;

                    widget.ShowSubmitButton = false;
                    widget.ShowResetButton = false;

                    sender.LockAnswers = true;

                    // The metric is the number of submits it took, e.g. "2" after one wrong try.
                    widget.Assessment.MetricValue = widget.NumberOfAttempts.ToString();

                    if (widget.Assessment.RubricID == string.Empty)
                    {
                        Debug.LogError("ERROR! DnDWidget does not have a RubricID defined");
                    }

                    cmEvent tempEvent = cmEvent.makeEvent(widget.Assessment.RubricID, cmEvent.EventClass.USER_CHOICE, cmEvent.EventPriority.MID, cmEvent.EventInstance.INSTANCE, string.Empty, widget.Assessment.MetricValue);

                    Debug.Log("send event: " + tempEvent);
                    cmManager.AddEvent(tempEvent);
                    widget.setDone();
                }
                //Nope, ya missed
                else
                {
                    // Right pieces are locked in both the window and its data entry so that later
                    // resets leave them alone. Wrong pieces are sent back only when
                    // AllowResetPositionOnGrade is set. This again relies on Data matching
                    // dragWindows by index.
                    for (int i = 0; i < widget.dragWindows.Count; i++)
                    {
                        cuiSnappableDraggableWindow wind = widget.dragWindows[i];
                        if (!evaluateRightWrong (wind))
                        {
                            if (widget.AllowResetPositionOnGrade)
                            {
                                wind.reset();
                                widget.Data[i].droppedPosition = null;
                                widget.Data[i].locked = false;
                            }
                        }
                        else
                        {
                            wind.locked = true;
                            widget.Data[i].locked = true;			
                        }
                    }
                    widget.ShowIncorrectWindow = true;
                }
            }
            // After a lock both buttons stay hidden. After a wrong Student submit, reset reappears
            // while any piece is still snapped, and submit returns only if every drop window is
            // still filled.
            updateButtons();
        }

        private int countCorrect()
        {
            int correctCount = 0;

            foreach (cuiSnappableDraggableWindow wind in widget.dragWindows)
            {
                if (evaluateRightWrong(wind))
                {
                    correctCount++;
                }
            }
            return correctCount;
        }

        /// <summary>
        /// Finds the first entry whose DragWindowName matches and that has both correctDropNames
        /// and a current target, then reports whether the target's name is in that list. Unsnapped
        /// windows, entries without names and windows with no matching entry all count as wrong.
        /// </summary>
        bool evaluateRightWrong(cuiSnappableDraggableWindow drag)
        {
             foreach (DragNDropData data in widget.Data)
             {
                 if (data.DragWindowName == drag.Name)
                 {
                     if (data.correctDropNames != null && drag.SnappedTo != null)
                     {
                        return data.correctDropNames.Contains(drag.SnappedTo.Name);
                     }
                 }
             }

            return false;
        }

		private class DragNDropGrade
		{
            public DragNDropData data;
			private bool correct;
		}
	}
}
