using Castle;

namespace CyleTia
{
	public delegate void WrittenResponseWidgetEvent(iWrittenResponseWidget sender);

	/// <summary>
	/// Raised with the answer index and the selection state of every answer.
	/// </summary>
	public delegate void WrittenResponseWidgetQuestionEvent(iWrittenResponseWidget sender, int answer, System.Collections.Generic.List<bool> selected);

	/// <summary>
	/// What WrittenResponseController needs of a written-response widget (v1 and v2).
	/// </summary>
	public interface iWrittenResponseWidget
	{
		AssessmentData data { get; set; }
		WrittenResponseWidget.Mode mode { get; set; }
		bool LockAnswer { get; set; }
		bool ShowSubmitButton { get; set; }
		cuiTextArea textArea { get; set; }
		string Name { get; set; }

		event WrittenResponseWidgetEvent OnSubmit;
		event WrittenResponseWidgetEvent OnText;

		void setDone();
	}
}
