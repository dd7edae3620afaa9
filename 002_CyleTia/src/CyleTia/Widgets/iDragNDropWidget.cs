using System.Collections.Generic;
using Castle;

namespace CyleTia.Widgets
{
	/// <summary>
	/// A drag-and-drop widget: drag windows that snap onto drop windows, graded on submit.
	/// </summary>
	public interface iDragNDropWidget
	{
		List<cuiSnappableDraggableWindow> dragWindows { get; }
		List<cuiWindow> dropWindows { get; }
		AssessmentData Assessment { get; set; }
		int NumberOfAttempts { get; set; }
		bool LockAnswers { get; set; }
		void setDone();
	}
}
