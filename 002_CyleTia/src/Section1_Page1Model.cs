/*
 * Runs an intro page. Each show enables the camera animator and restarts its static menu
 * animation. If the page is not complete, two timers built in doneLoading reveal the nerve and
 * muscle arrows after 5000 and mark the page complete after 7000. A page that is already complete
 * shows the arrows at once. Hiding the page calls HighlightPool.HideAll.
 */
using UnityEngine;

using Castle;
using Castle.Generics;
using Castle.Utilities;

public class Section1_Page1Model : TextPage
{
    cuiWindow nextArrow;
    cuiWindow nerveArrow;
    cuiWindow muscleArrow;
    cuiStylerAnimation ArrowPop;
	SimpleMainThreadTimer showTimer;
	SimpleMainThreadTimer endTimer;
    float animationTime = 0;
    int i;

    protected override void doneLoading()
    {
        base.doneLoading();
         loadUI();
    }

    private void loadUI()
    {
        nextArrow = TopWindow.getWindowByName("NextArrow");
        nerveArrow = TopWindow.getWindowByName("NerveArrow");
        muscleArrow = TopWindow.getWindowByName("MuscleArrow");
		// Created here, so OnShow depends on doneLoading having run first.
		showTimer = new SimpleMainThreadTimer(5000, ShowArrow1);
		endTimer = new SimpleMainThreadTimer(7000, Finish);
    }

    protected override void OnPause(cuiButton sender)
    {
        base.OnPause(sender);
        // Pausing stops the camera animation that OnShow started.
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
            CaseEnvironmentController.otherSingleton.cameraAnimator.enabled = true;
			// Layer 0 with normalized time 0 restarts the state from its beginning on every show.
			CaseEnvironmentController.otherSingleton.cameraAnimator.Play("Base Layer.MainMenuStatic_Animation", 0, 0f);
			HideTestButton();
            if (!Completed)
            {
				// The timers are started again on every show until the page completes.
				showTimer.start();
				endTimer.start();
            }
            else
            {
                nerveArrow.Show = true;
                muscleArrow.Show = true;
            }
        }
        else
        {
            HighlightPool.HideAll();
        }
    }

    private void ShowArrow1()
    {
        // Timer callbacks do nothing once the page has ended.
        if (active)
        {
            nerveArrow.Show = true;
            muscleArrow.Show = true;
            
        }
    }

    private void Finish()
    {
        // Sets Completed only once, so onComplete is not fired again by a late timer.
        if (active && !Completed)
        {
            Completed = true;
        }
    }
}
