/*
 * Gathers several child widgets under one submit button. A press is forwarded to each child, and
 * the correct and incorrect counts of QuestionAnswerWidget_v2 and DragNDropWidget_v2 children are
 * summed into the widget's tallies. Depending on the mode, the controller logs one aggregate
 * metric, leaves logging to the children, or sends a comma-joined list of the children's metric
 * values. The submit button and an optional observable event that reveals it are hooked in the
 * constructor and unhooked in Dispose. An exception during submit is logged and not thrown, in
 * which case the tallies and OnSubmit may be skipped.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using Castle;

namespace CyleTia.Widgets
{
	public class MultiSubmitableController : IDisposable
    {
        MultiSubmitableWidget widget;
        cuiButton submitButton;
        /// <summary>
        /// Totals for the latest submit, zeroed at its start and summed across the children.
        /// </summary>
        int correctCount;
        int incorrectCount;

        public MultiSubmitableController(MultiSubmitableWidget widget)
        {
            this.widget = widget;
            //Submit button
            if(this.widget.SubmitButtonPath != null)
            {
                // Cast with as, so a resolved window that is not a cuiButton yields null.
                this.submitButton = this.widget.SubmitButtonPath.resolve(this.widget.Unit.WindowPathResolverDel) as cuiButton;
                this.submitButton.onReleaseDelegate += OnSubmit;
            }
            if (this.widget.ShowSubmitEvent != null)
            {
                this.widget.ShowSubmitEvent.resolve(widget.ObservableEventPathResolverDel);
                this.widget.ShowSubmitEvent.Event += fireShowSubmit;
            }
        }

        public void Dispose()
        {
            if (submitButton != null)
            {
                submitButton.onReleaseDelegate -= OnSubmit;
            }

            if (widget != null && widget.ShowSubmitEvent != null)
            {
                widget.ShowSubmitEvent.Event -= fireShowSubmit;
            }
            
        }

        /// <summary>
        /// Shows the submit button when the configured event fires; any error is logged so it does
        /// not reach the event's source.
        /// </summary>
        private void fireShowSubmit(Castle.Generics.ConditionalEvent e)
        {
            try
            {

                widget.ShowSubmitButton = true;
            }
            catch(Exception ex)
            {
                Debug.LogError(ex.Message + "\n" + ex.StackTrace);
            }
        }

        private void OnSubmit(cuiButton sender)
        {
            
			// Zeroed here so the tallies show only this press's totals and not a running sum.
			correctCount = 0;
			incorrectCount = 0;
            try
            {
            //Indiv attempts
                widget.RubricData.numberOfAttempts++;
                
                
                //All on one
                if (
                    widget.mode == MultiSubmitableWidget.Mode.AggregateAnswers || widget.mode == MultiSubmitableWidget.Mode.Number_Attempts_UntilAllCorrect || widget.mode == MultiSubmitableWidget.Mode.Number_Correct)
                {

                    int numberOfAttempts = 0;
                    bool allAnswered = true;
                    
                    
                    for (int i = 0; i < widget.widgets.Count; i++)
                    {
                        // The press is forwarded to each child before that child's counts are
                        // read.
                        widget.widgets[i].HandleonReleaseDelegate(sender);

                        if(widget.widgets[i] is QuestionAnswerWidget_v2)
                        {
                            QuestionAnswerWidget_v2 qaw = widget.widgets[i] as QuestionAnswerWidget_v2;
                            numberOfAttempts += qaw.data.numberOfAttempts;

                            //If any of the QAW are unanswered, don't send the metric.
                            if (!qaw.LockAnswers)
                            {
                                // One unlocked question blocks the aggregate metric for this
                                // press, e.g. 1 unlocked out of 3. Drag-and-drop children are not
                                // checked.
                                allAnswered = false;
                            }

							correctCount += qaw.data.CountCorrect();
							// Incorrect is expected answers minus correct ones, e.g. 4 expected
							// and 3 correct adds 1.
							incorrectCount += qaw.data.correctAnswers.Count - qaw.data.CountCorrect();
                        }
                        else if(widget.widgets[i] is DragNDropWidget_v2)
                        {
                            DragNDropWidget_v2 dnd = widget.widgets[i] as DragNDropWidget_v2;
                            numberOfAttempts += dnd.NumberOfAttempts;
							correctCount += dnd.Controller.countCorrect();
							// For drag-and-drop, incorrect is data entries minus correct ones,
							// e.g. 5 entries and 3 correct adds 2.
							incorrectCount += dnd.Data.Count - dnd.Controller.countCorrect();
                        }
                        
                    }
                    
                    //Send the metric here
                    
                    if(allAnswered)
                    {
                        
                        // Attempts mode logs the sum of the children's attempt counts, not this
                        // widget's own press count, and Number_Correct logs the summed correct
                        // count. In AggregateAnswers mode none of these branches applies, so no
                        // event is sent.
                        if(widget.mode == MultiSubmitableWidget.Mode.Number_Attempts_UntilAllCorrect)
                        {
                            widget.RubricData.MetricValue = numberOfAttempts.ToString();
                            cmManager.get().addEvent(widget.RubricData.RubricID, cmEvent.EventClass.USER_CHOICE, cmEvent.EventPriority.MID, cmEvent.EventInstance.INSTANCE, widget.Name, numberOfAttempts.ToString());
                        }
                        else if(widget.mode == MultiSubmitableWidget.Mode.Number_Correct)
                        {
                            widget.RubricData.MetricValue = correctCount.ToString();
                            cmManager.get().addEvent(widget.RubricData.RubricID, cmEvent.EventClass.USER_CHOICE, cmEvent.EventPriority.MID, cmEvent.EventInstance.INSTANCE, widget.Name, correctCount.ToString());
                        }
                        else if(widget.mode == MultiSubmitableWidget.Mode.Number_Attempts_UntilAllCorrect)
                        {
                            cmManager.get().addEvent(widget.RubricData.RubricID, cmEvent.EventClass.USER_CHOICE, cmEvent.EventPriority.MID, cmEvent.EventInstance.INSTANCE, widget.Name, widget.RubricData.numberOfAttempts.ToString());
                        }
                    }
                    

                }
                else if(widget.mode == MultiSubmitableWidget.Mode.SendIndividualAnswers)
                {
                    for (int i = 0; i < widget.widgets.Count; i++)
                    {
                        widget.widgets[i].HandleonReleaseDelegate(sender);
                        //Note, our individual attempt submits will already be handled by the individual widgets.
						if(widget.widgets[i] is QuestionAnswerWidget_v2)
					    {
					    	QuestionAnswerWidget_v2 qaw = widget.widgets[i] as QuestionAnswerWidget_v2;
                            //Same as comment above QAW handles its own answer logging
					    	correctCount += qaw.data.CountCorrect();
							incorrectCount += qaw.data.correctAnswers.Count - qaw.data.CountCorrect();
					    }
					    else if(widget.widgets[i] is DragNDropWidget_v2)
					    {
					        DragNDropWidget_v2 dnd = widget.widgets[i] as DragNDropWidget_v2;
							correctCount += dnd.Controller.countCorrect();
							incorrectCount += dnd.Data.Count - dnd.Controller.countCorrect();
					    }
                    }
                }
                else if (widget.mode == MultiSubmitableWidget.Mode.SendAnswers_As_List)
                {
                    // One entry per supported child, in child order; written responses add a
                    // metric but no counts, and other widget types add nothing.
                    List<string> all_attempts = new List<string>();
                    
                    for(int i = 0; i < widget.widgets.Count; ++i)
                    {
                        widget.widgets[i].HandleonReleaseDelegate(sender);
                        if (widget.widgets[i] is QuestionAnswerWidget_v2)
                        {
                            QuestionAnswerWidget_v2 qaw = widget.widgets[i] as QuestionAnswerWidget_v2;
                            all_attempts.Add(qaw.data.MetricValue);
                            
                            correctCount += qaw.data.CountCorrect();
                            incorrectCount += qaw.data.correctAnswers.Count - qaw.data.CountCorrect();
                        }
                        else if (widget.widgets[i] is DragNDropWidget_v2)
                        {
                            DragNDropWidget_v2 dnd = widget.widgets[i] as DragNDropWidget_v2;
                            all_attempts.Add(dnd.Assessment.MetricValue);
                            correctCount += dnd.Controller.countCorrect();
                            incorrectCount += dnd.Data.Count - dnd.Controller.countCorrect();
                        }
                        else if (widget.widgets[i] is WrittenResponseWidget_v2)
                        {
                            WrittenResponseWidget_v2 wrw = widget.widgets[i] as WrittenResponseWidget_v2;
                            all_attempts.Add(wrw.data.MetricValue);
                        }
                    }

                    // E.g. child metrics "2", "3" and "1" become "2,3,1" before sendMetricValue is
                    // called.
                    widget.RubricData.MetricValue = String.Join(",", all_attempts.ToArray());
                    widget.RubricData.sendMetricValue();
                }
                // Reached only if nothing above threw; the button then hides and OnSubmit fires
                // once per press in every mode.
                widget.ShowSubmitButton = false;
                widget.CorrectTally.RawValue = correctCount.ToString();
                widget.IncorrectTally.RawValue = incorrectCount.ToString();
                
                widget.OnSubmit.fire();

            }catch(Exception e)
            {
                Debug.LogError("Woo! I fired. But something unexpected happened and I can't send your data to SABLE.\n" + e.Message + "\n" + e.StackTrace);
            }
        }
	}
}
