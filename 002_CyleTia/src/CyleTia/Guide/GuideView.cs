/*
 * Declares the guide screen's contract. The view raises button and page-change events for its
 * controller, which sets the guide and page shown, opens the progress bar and enables navigation
 * buttons.
 */
using System;

using Castle;

namespace CyleTia.Guide
{
	public delegate void GuideViewEvent(GuideView sender);
	/// <summary>
	/// pageUID names the page picked on the progress bar.
	/// </summary>
	public delegate void GuideProgressEvent(GuideView sender, string pageUID);

	/// <summary>
	/// The guide screen as GuideController sees it (SimpleGuideView and GuideWithLegendView).
	/// </summary>
	public interface GuideView : IDisposable
	{
		event GuideViewEvent onGuideClick;
		event GuideViewEvent onGlossaryClick;
		event GuideViewEvent onNextButtonClick;
		event GuideViewEvent onPrevButtonClick;
		event GuideProgressEvent onPageChangeClick;

		cuiWindow TopWindow { get; }
		iGuide CurrentGuide { get; set; }
		iPage CurrentPage { get; set; }
		bool OpenProgressBar { get; set; }
		bool DisableNextButton { get; set; }
		bool DisablePrevButton { get; set; }
		bool DisableReturnToCaseButton { get; set; }

		void UnlockButtonByID(string UID);
		void HighlightGuideButton();
	}
}
