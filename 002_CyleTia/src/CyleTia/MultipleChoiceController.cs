/*
 * Connects a MultipleChoiceWidget's answer and submit events to handlers. Each answer is stored in
 * the widget's data, and the submit button is shown whenever data.allAnswered() reports true. In
 * SingleAttempt mode a submit locks the answers, fires Done, shows explanations and logs one
 * user-choice event per question rubric; in other modes submit does nothing here. Dispose removes
 * both handlers.
 */
using System;
using UnityEngine;
using Castle;


namespace CyleTia
{
	public class MultipleChoiceController : IDisposable
	{
        MultipleChoiceWidget widget;
        public MultipleChoiceController(MultipleChoiceWidget widget)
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

		private void HandleOnSubmit(MultipleChoiceWidget sender)
		{
			if(sender.mode == MultipleChoiceWidget.Mode.SingleAttempt)
			{
				sender.LockAnswers = true;
				widget.ShowSubmitButton = false;
				widget.Done.fire(widget);
                widget.ShowExplanations = true;
                
                for(int i = 0; i < widget.data.questionRubricIDs.Count; ++i)
                {
                    cmManager.AddEvent(widget.data.questionRubricIDs[i], cmEvent.EventClass.USER_CHOICE, cmEvent.EventPriority.MID, cmEvent.EventInstance.INSTANCE, string.Empty, widget.data.getChosenAnswerForQuestion(i));
                }
            }
        }
		
		private void HandleOnAnswered(MultipleChoiceWidget sender, int question, int answer)
		{
			// question indexes chosenAnswers directly, so it must be a valid index into that
			// collection.
			widget.data.chosenAnswers[question] = answer;
			widget.ShowSubmitButton = widget.data.allAnswered();
		}
	}
}
