/*
 * On show, plays the camera animation from its start and moves up the neuron. If the page is not
 * completed and the zoom is not flagged as shown, it starts a timer whose ShowZoom callback marks
 * the page complete. Hiding the page hides all highlights.
 */
using UnityEngine;
using Castle;
using Castle.Generics;
using Castle.Utilities;

public class Section7_Page1Model : TextPage {
    private bool zoomClicked = false, zoomShown = false;
    SimpleMainThreadTimer showTimer;
    /// <summary>
    /// showTimeProg is the value passed to showTimer.start each time the page is shown.
    /// </summary>
    private float animationTime = 0f, showTimeProg = 12500;

    protected override void doneLoading() {
        base.doneLoading();
        loadUI();
    }

    private void loadUI() {
        // Built with 1000 and ShowZoom as its callback; it is started in OnShow.
        showTimer = new SimpleMainThreadTimer(1000, ShowZoom);
    }

    protected override void OnShow(cuiWindow sender, bool show) {
        if(show) {
            CaseEnvironmentController.otherSingleton.cameraAnimator.enabled = true;
           CaseEnvironmentController.otherSingleton.cameraAnimator.Play("SynapseToExciatory",0,0f);
            CaseEnvironmentController.otherSingleton.GoUpNeuron();
            if (!Completed)
            {
                if (!zoomShown){

                    showTimer.start(showTimeProg);
                }
            }
        } else {
            HighlightPool.HideAll();
        }
    }

    private void ShowZoom() {
       
           Completed = true;
    }
    private void afterZoomAnimation(cuiWindow sender) {
        if (!Completed) {
            Completed = true;
        }
    }
}
