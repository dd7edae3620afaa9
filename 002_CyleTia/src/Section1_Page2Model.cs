/*
 * Completes the page once the learner picks any text anchor. Each show moves the environment to
 * the foot and restarts an animation. If the page is not yet complete, a delay of 2000 runs before
 * the page starts listening to the static anchor-pick event. The handler unsubscribes itself and
 * records the click, and hiding the page also unsubscribes.
 */
using UnityEngine;

using Castle;
using Castle.Generics;
using Castle.Utilities;

public class Section1_Page2Model : TextPage
{
	int i;
	bool clickedGlossary = false;

    private void loadUI()
    {

    }

    protected override void OnPause(cuiButton sender)
    {
        base.OnPause(sender);
        CaseEnvironmentController.otherSingleton.cameraAnimator.enabled = false;
    }

    protected override void OnTest(cuiButton sender)
    {
        base.OnTest(sender);
    }
    protected override void OnShow(cuiWindow sender, bool show)
    {
        if (show)
        {
			HideTestButton ();
            CaseEnvironmentController.otherSingleton.cameraAnimator.enabled = true;

			CaseEnvironmentController.otherSingleton.GoToFoot();
			CaseEnvironmentController.otherSingleton.cameraAnimator.Play("MainMenuToSynapticCleft2", 0, 0f);
			// A new timer is built on every show but is started only while the page is not
			// complete.
			SimpleMainThreadTimer arrow1 = new SimpleMainThreadTimer(2000, ShowArrow1);
            // A click from an earlier show completes the page immediately when it is shown again.
            if (!(Completed))
                Completed = (clickedGlossary);
			if (!Completed)
				arrow1.start();
        }
        else
        {
            HighlightPool.HideAll();
            cuiTextControl.onAllAnchorPick -= glossaryAnchor;
        }
    }

    private void ShowArrow1()
    {
        if (active)
        {
			// Removing first means repeated timer firings never leave two subscriptions. Removing
			// an absent handler from a C# event does nothing.
			cuiTextControl.onAllAnchorPick -= glossaryAnchor;
			cuiTextControl.onAllAnchorPick += glossaryAnchor;
        }
    }

	private void glossaryAnchor (cuiTextControl sender, int index, string phrase)
	{
		// A one-shot handler: the first anchor pick completes the page, and later picks are
		// ignored.
		cuiTextControl.onAllAnchorPick -= glossaryAnchor;
		Completed = clickedGlossary = true;

	}
}
