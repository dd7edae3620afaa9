using System;
using System.Collections.Generic;
using Castle;

namespace CyleTia
{
	/// <summary>
	/// Grades a QuestionAnswerWidget: each answer click updates the chosen answers and shows the
	/// submit button while an answer is chosen; a submit counts an attempt and compares the
	/// chosen answers with the correct ones. SingleAttempt locks the answers, shows the
	/// explanations and is done; RetryUntilCorrect is done when right and otherwise clears the
	/// choice for another try (Retry_IncorrectAttempt). The result goes to cmManager under the
	/// question's rubric ID. The answer handler is added to the widget's OnAnswered through ref,
	/// so it cannot be removed: after Dispose it does nothing.
	/// </summary>
	public class QuestionAnswerController : IDisposable
	{
		private QuestionAnswerWidget widget;
		private bool disposed;

		public QuestionAnswerController(QuestionAnswerWidget widget, ref QuestionAnswerWidget.QuestionAnswerWidgetQuestionEvent onAnswered)
		{
			this.widget = widget;
			onAnswered += HandleOnAnswered;
			widget.OnSubmit += HandleOnSubmit;
			widget.ShowSubmitButton = widget.data.Answered() && !widget.LockAnswers;
		}

		public void Dispose()
		{
			disposed = true;
			widget.OnSubmit -= HandleOnSubmit;
		}

		private void HandleOnAnswered(QuestionAnswerWidget sender, int answer, List<bool> selected)
		{
			if (disposed || widget.LockAnswers)
			{
				return;
			}
			for (int i = 0; i < selected.Count; i++)
			{
				string index = i.ToString();
				bool chosen = widget.data.chosenAnswers.Contains(index);
				if (selected[i] && !chosen)
				{
					widget.data.addChosenAnswer(index);
				}
				else if (!selected[i] && chosen)
				{
					widget.data.removeChosenAnswer(index);
				}
			}
			widget.ShowSubmitButton = widget.data.Answered();
		}

		/// <summary>
		/// Right when the chosen answers are exactly the correct ones, in any order.
		/// </summary>
		public bool Solved
		{
			get
			{
				IList<string> chosen = widget.data.chosenAnswers;
				IList<string> correct = widget.data.correctAnswers;
				if (chosen.Count != correct.Count)
				{
					return false;
				}
				for (int i = 0; i < correct.Count; i++)
				{
					if (!chosen.Contains(correct[i]))
					{
						return false;
					}
				}
				return true;
			}
		}

		private void HandleOnSubmit(QuestionAnswerWidget sender)
		{
			if (widget.LockAnswers)
			{
				return;
			}
			widget.data.numberOfAttempts++;
			widget.ShowSubmitButton = false;
			bool solved = Solved;
			if (widget.mode == QuestionAnswerWidget.Mode.SingleAttempt || solved)
			{
				widget.LockAnswers = true;
				widget.ShowExplanations = true;
				cmManager.get().addEvent(widget.data.questionRubricID, cmEvent.EventClass.USER_CHOICE, cmEvent.EventPriority.HIGH, cmEvent.EventInstance.INSTANCE, String.Empty,
					widget.mode == QuestionAnswerWidget.Mode.SingleAttempt ? widget.data.chosenAnswer : widget.data.numberOfAttempts.ToString());
				widget.Done.fire(widget);
			}
			else
			{
				for (int i = 0; i < widget.buttons.Count; i++)
				{
					if (widget.buttons[i] != null && widget.buttons[i].isDown())
					{
						widget.buttons[i].click(false);
					}
				}
				widget.data.chosenAnswer = "-1";
				widget.Retry_IncorrectAttempt.fire(widget);
			}
		}
	}
}
