/*
 * Drives a multiple-choice question widget by listening to its answer and submit events. Answering
 * rebuilds the chosen answers from the button states, builds a comma-separated metric from the
 * button labels, and shows the submit button only when every radio group has a selection.
 * Submitting counts an attempt and records a revision, then either locks after one try or allows
 * retries until correct, reporting results to cmManager and updating the tallies. Dispose detaches
 * both handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Castle;
using Castle.Generics;

namespace CyleTia.Widgets
{
	public class QuestionAnswerController_v2: IDisposable
	{
		QuestionAnswerWidget_v2 widget;

		public QuestionAnswerController_v2(QuestionAnswerWidget_v2 widget)
		{
			this.widget = widget;
			this.widget.OnAnswered += HandleOnAnswered;
			this.widget.OnSubmit += HandleOnSubmit;
		}

		public void Dispose()
		{
			widget.OnAnswered -= HandleOnAnswered;
			widget.OnSubmit -= HandleOnSubmit;
		}

		private void HandleOnSubmit(QuestionAnswerWidget_v2 sender)
		{
			// Locked answers make a submit a no-op, so no attempt is counted.
			if(!sender.LockAnswers)
			{
				widget.data.numberOfAttempts++;
				widget.ShowSubmitButton = false;

				// ModuleDataRevisionIndex is set before the add, so it points at the revision
				// being appended, e.g. 0 for the first submit. Both come before the grading, so a
				// save set off by Done holds this answer.
				if (widget.moduleData != null)
				{
					widget.ModuleDataRevisionIndex = widget.moduleData.Revisions.Count;
					widget.moduleData.Revisions.Add(widget.data.chosenAnswers.ToList());
				}

				// In single-attempt mode answers lock whatever the result, Done fires for a wrong
				// answer too, and the metric sent is the answer text.
				if (sender.mode == QuestionAnswerWidget_v2.Mode.SingleAttempt)
				{
					sender.LockAnswers = true;
					widget.ShowSubmitButton = false;
					widget.Animate_ShowExplanations();
				
					if (Solved && widget.OnCorrect != null)
						widget.OnCorrect.fire(widget);
					else
						widget.OnIncorrect.fire(widget);
				
					widget.Done.fire(widget);
					cmManager.get().addEvent(widget.data.questionRubricID, cmEvent.EventClass.USER_ACTION, cmEvent.EventPriority.HIGH, cmEvent.EventInstance.INSTANCE, String.Empty, widget.data.MetricValue);
				}
				else if (sender.mode == QuestionAnswerWidget_v2.Mode.RetryUntilCorrect)
				{
					// Retry mode shows explanations on every submit; on success the metric sent is
					// the attempt count, for example "3" after two wrong tries and a right one.
					widget.Animate_ShowExplanations();
					
					if(Solved)
					{
						sender.LockAnswers = true;
						widget.ShowSubmitButton = false;
						
						if(widget.OnCorrect != null)
							widget.OnCorrect.fire(widget);
						
						widget.Done.fire(widget);
						cmManager.get().addEvent(widget.data.questionRubricID, cmEvent.EventClass.USER_ACTION, cmEvent.EventPriority.HIGH, cmEvent.EventInstance.INSTANCE, String.Empty, widget.data.numberOfAttempts.ToString());
					}
					else
					{
						widget.OnIncorrect.fire(widget);
						// A wrong answer leaves answers unlocked and fires Retry_IncorrectAttempt;
						// the submit button stays hidden until the next answer change turns it
						// back on.
						widget.Retry_IncorrectAttempt.fire(widget);
					}

				}
				
				// Tallies are written on every submit in either mode; the incorrect tally is the
				// number of correct answers minus countCorrect(), so 3 and 2 give 1.
				widget.CorrectTally.RawValue = countCorrect().ToString();
				widget.IncorrectTally.RawValue = (widget.data.correctAnswers.Count - countCorrect()).ToString();
			}
		}

		/// <summary>
		/// True only when the chosen and correct answers match both ways, so an extra or a missing
		/// choice fails; with no chosen and no correct answers it is true.
		/// </summary>
		private Boolean Solved
		{
			get 
			{
				Boolean answer = true;
				
				for(int i = 0; i < widget.data.chosenAnswers.Count; i++)
				{
					if(!widget.data.correctAnswers.Contains(widget.data.chosenAnswers[i]))
					{
						answer = false;
						break;
					}
				}
				
				for(int i = 0; i < widget.data.correctAnswers.Count; i++)
				{
					if(!widget.data.chosenAnswers.Contains(widget.data.correctAnswers[i]))
					{
						answer = false;
						break;
					}
				}
				return answer;
			}
		}

		private void HandleOnAnswered(QuestionAnswerWidget_v2 sender, Int32 answerButton, List<bool> on)
		{
			// The single chosenAnswer is cleared, then each button index i is added or removed as
			// the string of i, so chosenAnswers follows the on list.
			widget.data.chosenAnswer = String.Empty;
			
			for(int i = 0; i < on.Count; i++)
			{
				if(on[i])
				{
					widget.data.addChosenAnswer(i.ToString());
				}
				else
				{
					widget.data.removeChosenAnswer(i.ToString());
				}
			}

			if (widget.moduleData != null)
			{
				widget.moduleData.CurrentText = widget.data.chosenAnswers.ToList();
			}
			
			String sendMetricValue = String.Empty;
			IList<String> answers = widget.data.chosenAnswers;
			
			for(int i = 0; i < answers.Count; i++)
			{
				if(i > 0)
					sendMetricValue += ",";

				// Each chosen answer is a button index held as text and parsed back to find the
				// label; choosing buttons 0 and 2 labelled A and C gives "A,C", and ResponseAlias
				// ends holding the last label.
				String s = widget.buttons[Int32.Parse(answers[i])].MessageText.Value;
				widget.ResponseAlias.RawValue = s;
				sendMetricValue += s;
			}
			
			widget.data.MetricValue = sendMetricValue;

			Debug.Log(widget.Name + " <color=orange> QAController_v2.HandleOnAnswered -> widget.data.MetricValue: " + widget.data.MetricValue + " </color>");
			
			// Changing an answer in retry mode hides the explanations shown by the last wrong
			// submit.
			if (sender.mode == QuestionAnswerWidget_v2.Mode.RetryUntilCorrect && !widget.LockAnswers)
			{
				widget.ShowExplanations = false;
			}
			
			List<cuiRadioButtonGroupInterface> groups = new List<cuiRadioButtonGroupInterface>();

			Boolean ready = true;
			
			// Each answer's window is resolved on first use, then its radio group is checked once;
			// ready stays true only if every distinct non-null group has a selection, and answers
			// with no group do not block.
			for (Int32 i = 0; i < widget.data.answerMetricValues.Count; i++)
			{
				if (!widget.data.answerMetricValues[i].IsResolved)
				{
					widget.data.answerMetricValues[i].resolve(widget.Unit.WindowPathResolverDel);
				}

				cuiRadioButtonGroupInterface group = widget.data.answerMetricValues[i].getWindow<cuiRadioButton>().RadioButtonGroup;
				
				if (!groups.Contains(group))
				{
					if(group != null)
					{
						if (group.CurrentSelection != null)
							Debug.Log(widget.Name + " group.CurrentSelection: " + group.Name + " selection: " + group.CurrentSelection.Name);

						ready = ready && (group.CurrentSelection != null);
						groups.Add(group);
					}
				}
			}
			
			// Submit shows only when the data counts as answered, every group is ready and answers
			// are not locked.
			widget.ShowSubmitButton = widget.data.Answered() && ready  && !widget.LockAnswers;
		}
		
		public Int32 countCorrect()
		{
			return widget.data.CountCorrect();
		}
	}
}
