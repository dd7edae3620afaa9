/*
 * Runs a consultation page where the learner works through three conditions (Wilson's,
 * schizophrenia and Parkinson's), each picked with one of three radio buttons. Picking a condition
 * resets the page and shows that condition's first step label. Each press of the shared continue
 * button then moves to the next label by swapping which handler is attached to the button, so at
 * most one step handler is attached at a time. The last step of a condition sets its slot in
 * conditionMeasurements, reveals its content and offers replay. Once all three slots are true, the
 * page reports completion once and names the next page.
 */
using Castle;
using UnityEngine;
using CyleTia;

public class ConsultDiseaseController : ConsultBaseController
{
    /// <summary>
    /// One flag per condition in radio order: index 0 is Wilson's, 1 is schizophrenia and 2 is
    /// Parkinson's. A flag becomes true when that condition's last step is reached and is never
    /// cleared in this class. The flags decide which content windows stay visible when the page is
    /// shown again.
    /// </summary>
    public bool[] conditionMeasurements = new bool[3];

    /// <summary>
    /// Row windows for the three conditions; the content window and radio button at the same index
    /// are looked up inside the matching row.
    /// </summary>
    private cuiWindow cond1;
    private cuiWindow cond2;
    private cuiWindow cond3;
    private cuiWindow condContent1;
    private cuiWindow condContent2;
    private cuiWindow condContent3;
    private cuiRadioButton radio1;
    private cuiRadioButton radio2;
    private cuiRadioButton radio3;

    /// <summary>
    /// Step labels addressed by numeric suffix; this class only toggles suffixes 4 and up, which
    /// form each condition's step sequence.
    /// </summary>
    private cuiWindow WilsonsZero;
    private cuiWindow WilsonsOne;
    private cuiWindow WilsonsTwo;
    private cuiWindow WilsonsThree;
    private cuiWindow WilsonsFour;
    private cuiWindow WilsonsFive;
    private cuiWindow WilsonsSix;
    private cuiWindow WilsonsSeven;

    private cuiWindow SchizoZero;
    private cuiWindow SchizoOne;
    private cuiWindow SchizoTwo;
    private cuiWindow SchizoThree;
    private cuiWindow SchizoFour;
    private cuiWindow SchizoFive;
    private cuiWindow SchizoSix;

    private cuiWindow ParkinsonsZero;
    private cuiWindow ParkinsonsOne;
    private cuiWindow ParkinsonsTwo;
    private cuiWindow ParkinsonsThree;
    private cuiWindow ParkinsonsFour;
    private cuiWindow ParkinsonsFive;
    private cuiWindow ParkinsonsSix;

    /// <summary>
    /// Hidden as soon as any condition is started, and kept hidden on later shows once the page is
    /// complete.
    /// </summary>
    private cuiWindow PinkLabel;

    /// <summary>
    /// Window lookups run only on the first load, because cond1 stays non-null afterwards; the page
    /// is shown on every load.
    /// </summary>
    protected override void loadMyUI()
    {
        base.loadMyUI();
        if (cond1 == null)
        {
            // Rows are named ConditionMeas0 to ConditionMeas2 and radios Radio0 to Radio2, so the
            // row, content and radio at one index belong to the same condition.
            cond1 = TopWindow.getWindowByName("ConditionMeas0");
            cond2 = TopWindow.getWindowByName("ConditionMeas1");
            cond3 = TopWindow.getWindowByName("ConditionMeas2");

            condContent1 = cond1.getWindowByName("ContentWindow");
            condContent2 = cond2.getWindowByName("ContentWindow");
            condContent3 = cond3.getWindowByName("ContentWindow");

            radio1 = cond1.getWindowByName("Radio0") as cuiRadioButton;
            radio2 = cond2.getWindowByName("Radio1") as cuiRadioButton;
            radio3 = cond3.getWindowByName("Radio2") as cuiRadioButton;




            // Step labels are searched under Labels, while the rows and PinkLabel are searched
            // under TopWindow.
            WilsonsZero = Labels.getWindowByName("Wilsons.0");
            WilsonsOne = Labels.getWindowByName("Wilsons.1");
            WilsonsTwo = Labels.getWindowByName("Wilsons.2");
            WilsonsThree = Labels.getWindowByName("Wilsons.3");
            WilsonsFour = Labels.getWindowByName("Wilsons.4");
            WilsonsFive = Labels.getWindowByName("Wilsons.5");
            WilsonsSix = Labels.getWindowByName("Wilsons.6");
            WilsonsSeven = Labels.getWindowByName("Wilsons.7");

            SchizoZero = Labels.getWindowByName("Schizo.0");
            SchizoOne = Labels.getWindowByName("Schizo.1");
            SchizoTwo = Labels.getWindowByName("Schizo.2");
            SchizoThree = Labels.getWindowByName("Schizo.3");
            SchizoFour = Labels.getWindowByName("Schizo.4");
            SchizoFive = Labels.getWindowByName("Schizo.5");
            SchizoSix = Labels.getWindowByName("Schizo.6");

            ParkinsonsZero = Labels.getWindowByName("Parkinsons.0");
            ParkinsonsOne = Labels.getWindowByName("Parkinsons.1");
            ParkinsonsTwo = Labels.getWindowByName("Parkinsons.2");
            ParkinsonsThree = Labels.getWindowByName("Parkinsons.3");
            ParkinsonsFour = Labels.getWindowByName("Parkinsons.4");
            ParkinsonsFive = Labels.getWindowByName("Parkinsons.5");
            ParkinsonsSix = Labels.getWindowByName("Parkinsons.6");

            PinkLabel = TopWindow.getWindowByName("PinkLabel");

        }
        PageOnShow(TopWindow, true);
    }

    /// <summary>
    /// On show, restarts the main video, clears step labels and handlers through Reset, shows the
    /// magnifier and movie overlays, and reattaches the radio and replay handlers.
    /// </summary>
    protected override void PageOnShow(cuiWindow sender, bool show)
    {
        base.PageOnShow(sender, show);
        if (show)
        {
            PatientImageController.Play("Base Layer.Idle_BrainView");

            Video.Show = true;
            VideoDead.Show = false;
            VideoDying.Show = false;

            Reset();
            MovieOutline.Show = true;
            MovieLine1.Show = true;

            MagnifyObject.Show = true;
            MagnifySynapse.Show = true;
            MovieOutline.Show = true;
            MagnifyObjectBackground.Show = true;
            MovieLine1.Show = true;
            MovieLine2.Show = true;


            cond1.Show = true;
            cond2.Show = true;
            cond3.Show = true;

            // A condition's content stays visible on return only if it was finished earlier.
            condContent1.Show = conditionMeasurements[0];
            condContent2.Show = conditionMeasurements[1];
            condContent3.Show = conditionMeasurements[2];

            // Removing before adding keeps exactly one subscription, even though this runs every
            // time the page is shown; removing a handler that is not attached has no effect.
            radio1.onClickDelegate -= this.OnShowWilsonInfoStart;
            radio1.onClickDelegate += this.OnShowWilsonInfoStart;

            radio2.onClickDelegate -= this.OnShowSchizoInfoStart;
            radio2.onClickDelegate += this.OnShowSchizoInfoStart;

            radio3.onClickDelegate -= this.OnShowParkinsonsInfoStart;
            radio3.onClickDelegate += this.OnShowParkinsonsInfoStart;

            replayButton.onClickDelegate -= this.OnReplay;
            replayButton.onClickDelegate += this.OnReplay;

            if (complete)
            {
                PinkLabel.Show = false;
            }
        }
    }

    /// <summary>
    /// Fires Completed with the next page name only on the first call that finds all three flags
    /// true. The complete flag stops later calls, such as after replaying a finished condition,
    /// from firing it again.
    /// </summary>
    private void CheckComplete()
    {
        if (conditionMeasurements[0] && conditionMeasurements[1] && conditionMeasurements[2] && !complete)
        {
            complete = true;
            this.Completed(this, "DataCollection.Page3");
        }
    }

    /// <summary>
    /// Returns the page to a neutral state between sequences: the main video is stopped and then
    /// played, every step label from suffix 4 up is hidden, and every step handler is removed from
    /// the continue button. Each start handler calls this first, so switching from Wilson's step 5
    /// to schizophrenia leaves no Wilson's handler to advance on the next continue press.
    /// </summary>
    private void Reset()
    {
        VideoDead.Show = false;
        VideoDying.Show = false;
        Video.Show = true;
        Video.stop(string.Empty);
        Video.play(string.Empty);

        WilsonsFour.Show = false;
        WilsonsFive.Show = false;
        WilsonsSix.Show = false;
        WilsonsSeven.Show = false;

        SchizoFour.Show = false;
        SchizoFive.Show = false;
        SchizoSix.Show = false;

        ParkinsonsFour.Show = false;
        ParkinsonsFive.Show = false;
        ParkinsonsSix.Show = false;

        continueButton.onClickDelegate -= this.OnShowParkinsonsInfo0;
        continueButton.onClickDelegate -= this.OnShowParkinsonsInfo1;
        continueButton.onClickDelegate -= this.OnShowSchizoInfo0;
        continueButton.onClickDelegate -= this.OnShowSchizoInfo1;
        continueButton.onClickDelegate -= this.OnShowWilsonInfo0;
        continueButton.onClickDelegate -= this.OnShowWilsonInfo1;
        continueButton.onClickDelegate -= this.OnShowWilsonInfo2;
    }

    /// <summary>
    /// Replays the current condition from its first step, choosing it by whichever radio is
    /// depressed. If none is depressed, only the reset, the video changes and hiding the replay
    /// button take effect. The start handlers get a null sender, which they do not read.
    /// </summary>
    private void OnReplay(cuiButton sender)
    {
        Reset();

        Video.Show = true;
        VideoDead.Show = false;
        VideoDying.Show = false;

        vesicle_Grp.Play("Base Layer.VesicleGrp");


        if (radio1.State == cuiButton.ButtonState.Depressed)
            OnShowWilsonInfoStart(null);
        else if (radio2.State == cuiButton.ButtonState.Depressed)
            OnShowSchizoInfoStart(null);
        else if (radio3.State == cuiButton.ButtonState.Depressed)
            OnShowParkinsonsInfoStart(null);

        // Called again after the start handler, which has already called ShowContinueDelay itself.
        ShowContinueDelay();

        replayButton.Show = false;
    }

    //Parkinsons
    private void OnShowParkinsonsInfoStart(cuiButton sender)
    {
        // Parkinson's is the only condition that switches from the main video to the dying clip at
        // its start. Its labels go 4, 5, 6, which takes two continue presses.
        Reset();
        Video.Show = false;
        VideoDead.Show = false;
        VideoDying.Show = true;

        VideoDying.play(string.Empty);

        PinkLabel.Show = false;

        replayButton.Show = false;

        ParkinsonsFour.Show = true;
        ShowContinueDelay();
        // The other two radios are released here so that only this condition's radio stays
        // selected.
        radio1.release(false);
        radio2.release(false);
        continueButton.onClickDelegate += OnShowParkinsonsInfo0;
    }

    /// <summary>
    /// First continue press: keeps the dying clip playing, starts the Parkinson's vesicle
    /// animation, moves from label 4 to 5, and hands the continue button to the next step.
    /// </summary>
    private void OnShowParkinsonsInfo0(cuiButton sender)
    {
        ShowContinueDelay();

        Video.Show = false;
        Video.stop(string.Empty);

        VideoDead.Show = false;
        VideoDead.stop(string.Empty);

        VideoDying.Show = true;
        VideoDying.play(string.Empty);

        vesicle_Grp.Play("Base Layer.Vesicle_Parkinsons_PreSynBoutonFade");

        PinkLabel.Show = false;

        ParkinsonsFour.Show = false;
        ParkinsonsFive.Show = true;


        continueButton.onClickDelegate -= this.OnShowParkinsonsInfo0;
        continueButton.onClickDelegate += this.OnShowParkinsonsInfo1;
    }

    /// <summary>
    /// Final Parkinson's step: shows label 6, switches to the dead clip, sets flag index 2, shows
    /// its content and hides continue.
    /// </summary>
    private void OnShowParkinsonsInfo1(cuiButton sender)
    {
        ShowContinueDelay();

        ParkinsonsFive.Show = false;
        ParkinsonsSix.Show = true;

        continueButton.onClickDelegate -= this.OnShowParkinsonsInfo1;

        Video.Show = false;
        Video.stop(string.Empty);

        VideoDead.Show = true;
        VideoDead.play(string.Empty);

        VideoDying.Show = false;
        VideoDying.stop(string.Empty);

        conditionMeasurements[2] = true;

        condContent3.Show = true;

        continueButton.Show = false;

        // Replay is offered only after a last step, because every start handler hides the replay
        // button.
        ReplayShow = true;
        CheckComplete();
    }

    //Schizophrenia
    private void OnShowSchizoInfoStart(cuiButton sender)
    {
        // Schizophrenia goes through labels 4, 5 and 6 in two continue presses; the video stays on
        // the main clip and only the vesicle animation changes.
        Reset();

        ShowContinueDelay();
        PinkLabel.Show = false;
        replayButton.Show = false;

        SchizoFour.Show = true;
        ShowContinueDelay();
        radio1.release(false);
        radio3.release(false);
        continueButton.onClickDelegate += this.OnShowSchizoInfo0;
        vesicle_Grp.Play("Base Layer.Vesicle_SchizoMed2");
    }

    private void OnShowSchizoInfo0(cuiButton sender)
    {
        ShowContinueDelay();

        SchizoFour.Show = false;
        SchizoFive.Show = true;

        continueButton.onClickDelegate -= this.OnShowSchizoInfo0;
        continueButton.onClickDelegate += this.OnShowSchizoInfo1;
    }

    /// <summary>
    /// Final schizophrenia step: sets flag index 1 and shows the second content window before
    /// checking overall completion.
    /// </summary>
    private void OnShowSchizoInfo1(cuiButton sender)
    {
        ShowContinueDelay();
        SchizoFive.Show = false;
        SchizoSix.Show = true;

        continueButton.onClickDelegate -= this.OnShowSchizoInfo1;

        conditionMeasurements[1] = true;

        condContent2.Show = true;

        continueButton.Show = false;

        ReplayShow = true;
        CheckComplete();
    }


    //Wilsons	
    private void OnShowWilsonInfoStart(cuiButton sender)
    {
        // Wilson's has the longest sequence: label 4, then three continue presses through labels
        // 5, 6 and 7.
        Reset();

        ShowContinueDelay();
        PinkLabel.Show = false;
        replayButton.Show = false;

        WilsonsFour.Show = true;
        ShowContinueDelay();
        radio2.release(false);
        radio3.release(false);
        continueButton.onClickDelegate += this.OnShowWilsonInfo0;
        vesicle_Grp.Play("Base Layer.Vesicle_WilsonsDisease");
    }

    private void OnShowWilsonInfo0(cuiButton sender)
    {
        ShowContinueDelay();
        WilsonsFour.Show = false;
        WilsonsFive.Show = true;

        continueButton.onClickDelegate -= this.OnShowWilsonInfo0;
        continueButton.onClickDelegate += this.OnShowWilsonInfo1;
    }

    private void OnShowWilsonInfo1(cuiButton sender)
    {
        ShowContinueDelay();
        WilsonsFive.Show = false;
        WilsonsSix.Show = true;

        continueButton.onClickDelegate -= this.OnShowWilsonInfo1;
        continueButton.onClickDelegate += this.OnShowWilsonInfo2;
    }

    /// <summary>
    /// Final Wilson's step: sets flag index 0, reveals the first content window and hides continue,
    /// so a further press cannot reach any step handler.
    /// </summary>
    private void OnShowWilsonInfo2(cuiButton sender)
    {
        ShowContinueDelay();
        WilsonsSix.Show = false;
        WilsonsSeven.Show = true;

        continueButton.onClickDelegate -= this.OnShowWilsonInfo2;

        conditionMeasurements[0] = true;

        condContent1.Show = true;

        continueButton.Show = false;

        ReplayShow = true;
        CheckComplete();
    }
}
