using System;

using Castle;

using ProgressBar;

namespace CyleTia.Case
{
	/// <summary>
	/// The case screen as CaseStudyController sees it (SimpleCaseStudyView is the one implementation).
	/// </summary>
	public interface CaseStudyView : IDisposable
	{
		event CaseStudyViewEvent onGuideClick;
		event CaseStudyViewEvent onGlossaryClick;
		event CaseStudyViewEvent onReadOnlyProgressBarClick;
		event CaseStudyProgressEvent onPageChangeClick;

		cuiWindow TopWindow { get; }
		cuiWindow ContentArea { get; }
		iCase CurrentCase { get; set; }
		iPage CurrentPage { get; set; }
		/// <summary>
		/// The last page of the case that the progress bar shows: where pop-ups about the case's
		/// end point.
		/// </summary>
		iPage SimEndPage { get; }
		bool DestroyPageWindowOnEnd { get; set; }
		ProgressBarController ProgressBar { get; }
		bool ShowProgressBar { get; set; }
		bool ReadOnlyProgressBar { get; set; }
		bool ShowGlossaryButton { get; set; }
		bool ShowGuideButton { get; set; }
		bool ToggleGlossaryButton { get; set; }
		bool TogglePeriodicTableButton { get; set; }
		bool ToggleGuideButton { get; set; }
		bool GuideButtonEnabled { get; set; }

		void HighlightAndUnlockPage(string pageUID);
		void UnlockPage(string pageUID);
		void LockPage(string pageUID);
		void HighlightGuideButton();
		void HighlightButton(string uid, bool highlightOn);
		void ShowButton(string uid, bool showButton);
		void ChangePageOrder(string pageUID, int newIndex);
	}
}
