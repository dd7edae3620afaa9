/*
 * Runs a brain consult page as a fixed sequence of stages, all driven by one continue button. The
 * button's click handler is swapped at each step: AnimatePatient, then OnShowNigra, then
 * OnShowNerves, then OnShowBouton. The last stage reports completion with the next page key. A
 * shared timer reveals the continue button after a 1500 delay, both on show and after the
 * head-turn animation. Hiding the page unsubscribes every stage handler, so the next show starts
 * again from the first stage.
 */
using UnityEngine;
using Castle;
using Castle.Generics;
using Castle.Units;
using Castle.Utilities;

public class ConsultBrainController : ConsultBaseController
{
    private SimpleMainThreadTimer animationTimer;
    private SimpleMainThreadTimer continueTimer;
    private cuiWindow Research2Tut;
    // The stage windows, found by their names in the layout.
    private cuiWindow PatientBrain;
    private cuiWindow BrainSlide;
    private cuiWindow NerveSlide;
    private cuiWindow BoutonSlide;

    
    protected override void loadMyUI()
    {
        base.loadMyUI();
        PatientBrain = TopWindow.getWindowByName("PatientBrain");
        BrainSlide = TopWindow.getWindowByName("BrainSlide");
        NerveSlide = TopWindow.getWindowByName("NerveSlide");
        BoutonSlide = TopWindow.getWindowByName("BoutonSlide");
        // Guarded so that another load reuses the existing timer. The pink label is sized and
        // placed only on that first pass.
        if (continueTimer == null)
        {
            continueTimer = new SimpleMainThreadTimer(1500, ShowContinue);
            TopWindow.getWindowByName("PinkLabel").RelativeSize = new Vector2f(0.22f, 0.075f);
            TopWindow.getWindowByName("PinkLabel").RelativePos = new Vector2f(0.025f, 0.75f);
        }
        // Runs the show setup directly, so the page starts in its first stage as soon as it is
        // loaded.
        PageOnShow(TopWindow, true);
    }

    protected override void PageOnShow(cuiWindow sender, bool show)
    {
        base.PageOnShow(sender, show);

        if (show)
        {
            PatientImageController.Play("Base Layer.Idle_FrontView");
            continueTimer.start();
            // Hides the continue button until the timer fires, along with every overlay left from
            // an earlier run.
            this.ResetShows();
            continueButton.RelativePos = new Vector2f(0.04f, 0.9f);
            // AnimatePatient is the first handler in the chain. Each stage handler unsubscribes
            // itself and subscribes the next one.
            continueButton.onClickDelegate += AnimatePatient;
            replayButton.RelativePos = new Vector2f(0.04f, 0.9f);
            replayButton.onClickDelegate += OnReplay;
            explanationPlaceholder.Show = true;
            ((cuiLabel)explanationPlaceholder.getWindowByName("Comment")).Text = Castle.dtManager.getDTManager().getText("Consult.ConsultTitle.Label0", true);
        }
        else
        {
            continueTimer.stop();
            // The page can be hidden at any stage, so every handler in the chain is removed.
            // Removing one that isn't subscribed does nothing.
            continueButton.onClickDelegate -= this.AnimatePatient;
            continueButton.onClickDelegate -= this.OnShowNigra;
            continueButton.onClickDelegate -= this.OnShowNerves;
            continueButton.onClickDelegate -= this.OnShowBouton;
            replayButton.onClickDelegate -= OnReplay;
        }
    }
    private void ShowContinue()
    {
        continueButton.Show = true;
    }
    private void AnimatePatient(cuiButton sender)
    {
        PatientImage.Show = true;
        PatientImageController.Play("Base Layer.PatientHeadTurn");
        continueButton.Show = false;
        // Restarts the delay so the button reappears only after the head-turn animation has had
        // time to play.
        continueTimer.start();
        explanationPlaceholder.Show = false;
        continueButton.onClickDelegate -= AnimatePatient;
        continueButton.onClickDelegate += OnShowNigra;
    }

    private void OnShowNigra(cuiButton sender)
    {
        PatientImageController.Play("Base Layer.RevealSubstantiaNigra");
        PatientBrain.Show = false;
        BrainSlide.Show = true;
        continueButton.onClickDelegate -= OnShowNigra;
        continueButton.onClickDelegate += OnShowNerves;
    }

    private void OnShowNerves(cuiButton sender)
    {
        BrainSlide.Show = false;
        NerveSlide.Show = true;
        Video.Show = true;
        Video.play(string.Empty);
        MovieOutline.Show = true;
        MovieLine1.Show = true;
        continueButton.onClickDelegate -= OnShowNerves;
        continueButton.onClickDelegate += OnShowBouton;
    }

    private void OnShowBouton(cuiButton sender)
    {
        NerveSlide.Show = false;
        BoutonSlide.Show = true;
        MagnifyObject.Show = true;
        MagnifySynapse.Show = true;
        vesicle_Grp.Play("Base Layer.VesicleGrp");
        Video.Show = true;
        Video.play(string.Empty);
        MovieOutline.Show = true;
        MagnifyObjectBackground.Show = true;
        MovieLine1.Show = true;
        MovieLine2.Show = true;
        // The chain ends here, so the continue button no longer has a handler; only replay can
        // restart a stage.
        continueButton.onClickDelegate -= OnShowBouton;
        continueButton.Show = false;
        ReplayShow = true;
        Completed(this, "DataCollection.Page2");
    }

    private void OnReplay(cuiButton sender)
    {
        // Switches the patient to the brain view and clears the overlays. Calling OnShowNigra with
        // a null sender is allowed because it never reads the sender, and it subscribes
        // OnShowNerves again, which re-arms the rest of the chain.
        PatientImageController.Play("Base Layer.Idle_BrainView");
        ResetShows();
        continueButton.Show = true;
        OnShowNigra(null);
    }

    /// <summary>
    /// Hides the buttons, the video, the magnifier and the bouton stage. PatientBrain, BrainSlide
    /// and NerveSlide are not touched here.
    /// </summary>
    private void ResetShows()
    {
        continueButton.Show = false;
        replayButton.Show = false;
        Video.Show = false;
        MovieOutline.Show = false;
        MovieLine1.Show = false;
        MagnifyObject.Show = false;
        MagnifySynapse.Show = false;
        MovieOutline.Show = false;
        MagnifyObjectBackground.Show = false;
        MovieLine1.Show = false;
        MovieLine2.Show = false;
        BoutonSlide.Show = false;
    }
    
}
