/*
 * Runs a prediction page in which a simulated action potential opens a voltage-gated calcium
 * channel, and the page then grades the learner's stored prediction. Pressing the button
 * subscribes OnAP, which adds charge to membrane 0 on every window update. It also subscribes
 * VGCalOpen, which polls the channel at position 8 until it opens. When it opens, the camera zooms
 * to the channel, and the finished zoom starts a 2000 timer whose Progress call writes the grade
 * and shows the results UI. The APOn, VGCaOpen and pageStarted flags survive hide and show. OnShow
 * uses them to restart the timer and pick OnAP or offset as the per-update handler. Reset restores
 * the starting flags, UI and camera.
 */
using System;
using UnityEngine;
using static Castle.Defines;
using Castle.Generics;
using Castle.Utilities;
using Castle;
public class Section1_Page4Model : PostPrediction_SimPage {
    private cuiButton ActPotButton;
    private cuiWindow ResetButton;
    private cuiWindow MPMeter;
    private cuiWindow[] PageArrows;
    private cuiWindow SeeAgainArrow;

    /// <summary>
    /// Created in loadUI but started only by HandleOnFinishZoom, or by OnShow when the page is
    /// reshown with APOn or VGCaOpen set; it stays null until loadUI runs, hence the null check on
    /// hide.
    /// </summary>
    private SimpleMainThreadTimer progTimer;
    private bool pageStarted=false;
    /// <summary>
    /// True from the button press until Progress grades; OnShow uses it to choose between OnAP
    /// (charge rising) and offset (charge falling).
    /// </summary>
    private bool APOn=false;
    private bool VGCaOpen = false;
    /// <summary>
    /// Remembered so OnShow returns to the latest view; ActPot, VGCalOpen and Reset overwrite it,
    /// and Reset restores this same starting value.
    /// </summary>
    private Vector3 lastCameraPosition = new Vector3(2.377348f, 5.611117f, -11.5f);

    /// <summary>
    /// Progress reads the learner's choice through this path as GuideChoiceData, and counts it
    /// correct only when the first CurrentText entry is "0".
    /// </summary>
    public ObjectPath predictionData = new ObjectPath();
    public dtTextAlias Grade = new dtTextAlias();

    /// <summary>
    /// Progress acts only while this is 1; Reset sets it back to 1, and no shown code changes it to
    /// anything else.
    /// </summary>
    private int prog = 1;

    public Section1_Page4Model() {

    }

    protected override void doneLoading() {
        base.doneLoading();

        loadUI();

    }

    private void loadUI() {
        ResetButton = (cuiWindow)TopWindow.getWindowByName("Reset.cuiButton");
        MPMeter = (cuiWindow)TopWindow.getWindowByName("MPMeter");

        ActPotButton = TopWindow.getWindowByName("ActPotButton") as cuiButton;
        ActPotButton.onClickDelegate += new SenderDelegate<cuiButton>(ActPot);

        // The indices carry meaning elsewhere: 0 is the calcium arrow shown after the zoom, 1 is
        // the meter arrow hidden when the channel opens, and 2 is the reset arrow; Reset hides all
        // three.
        PageArrows = new cuiWindow[3];
        PageArrows[0] = (cuiWindow)TopWindow.getWindowByName("VGCalArrow");
        PageArrows[1] = (cuiWindow)TopWindow.getWindowByName("MPArrow");
        PageArrows[2] = (cuiWindow)TopWindow.getWindowByName("ResetArrow");
        SeeAgainArrow = (cuiWindow)TopWindow.getWindowByName("SeeAgainArrow");

        progTimer = new SimpleMainThreadTimer(2000, new Castle.Generics.Delegate(Progress));

    }

    protected override void OnPause(cuiButton sender) {
        base.OnPause(sender);
    }

    protected override void OnUIReset(cuiButton sender) {
        base.OnUIReset(sender);
        // Base handling runs first, then the page-specific Reset restores flags, UI and camera.
        Reset();

    }

    protected override void OnShow(cuiWindow sender, bool show) {
        if(show) {
            // The choice entry from the earlier page is only rewritten when it exists, with every
            // "Ca2+" in its raw value turned into the "$Ca" token.
            var choice = dtManager.getDTManager().getText("Section1.Page3_5.Choice", false);
            if(choice != null) {
                choice.RawValue = choice.RawValue.Replace("Ca2+", "$Ca");
            }
            CameraController.ZoomToPosition(lastCameraPosition, 30f);
            if(!pageStarted){
                HighlightPool.HighlightWindow(ActPotButton, true);
            }
            // Resumes grading if the page was hidden mid-run, since hiding stops the timer.
            if(APOn || VGCaOpen){
                progTimer.start();
            }
            // Removing before adding keeps one subscription of the chosen handler however many
            // times OnShow runs; OnAP raises membrane 0's charge by 100 per update, while offset
            // lowers it by 100.
            if(APOn) {
                TopWindow.WindowManager.OnUpdate -= new OnWindowUpdate(OnAP);
                TopWindow.WindowManager.OnUpdate += new OnWindowUpdate(OnAP);
            } else {
                TopWindow.WindowManager.OnUpdate -= new OnWindowUpdate(offset);
                TopWindow.WindowManager.OnUpdate += new OnWindowUpdate(offset);
            }

            // An already loaded scene is reloaded when region 3 or region 4 holds fewer than 5 Ach
            // particles, or region 0 holds any; for example, counts 5, 7, 0 keep it, while 4, 7, 0
            // or 5, 7, 1 reload it.
            if(!SimulationManager.singleton.STSceneLoaded) {
                SimulationManager.singleton.LoadSTScene();
            } else {
                Debug.Log(String.Format(
                    " ves1 count: {0}, ves2 count: {1}, mid count: {2}",
                    SimulationManager.spaceContainer.regions[3].getParticleCount(ParticleFactory.ParticleEnum.Ach),
                    SimulationManager.spaceContainer.regions[4].getParticleCount(ParticleFactory.ParticleEnum.Ach),
                    SimulationManager.spaceContainer.regions[0].getParticleCount(ParticleFactory.ParticleEnum.Ach) > 0
                    ));
                if (
                    SimulationManager.spaceContainer.regions[3].getParticleCount(ParticleFactory.ParticleEnum.Ach) < 5 ||
                    SimulationManager.spaceContainer.regions[4].getParticleCount(ParticleFactory.ParticleEnum.Ach) < 5 ||
                    SimulationManager.spaceContainer.regions[0].getParticleCount(ParticleFactory.ParticleEnum.Ach) > 0 
                    
                ) {
                    SimulationManager.singleton.LoadSTScene();
                }
            }
            for(int i = 0; i < SimulationManager.spaceContainer.vesicles.Count; i++) {
                SimulationManager.spaceContainer.vesicles[i].MoveToMembrane();
            }
        } else {
            HighlightPool.HideAll();
            if (progTimer != null){
                progTimer.stop();
            }
            if (TopWindow.WindowManager != null){
                TopWindow.WindowManager.OnUpdate -= new OnWindowUpdate(OnAP);
            }
            CameraController.singleton.OnFinishZoom -= new CameraController.FinishZoom(HandleOnFinishZoom);
        }
    }


    /// <summary>
    /// Starts the run: hides the intro UI, zooms to the action-potential view, swaps offset for
    /// OnAP, and subscribes VGCalOpen, which unsubscribes itself once the channel opens.
    /// </summary>
    private void ActPot(cuiButton sender) {
        
        pageStarted = true;
        APOn = true;
        SeeAgainArrow.Show = false;
        PageArrows[0].Show = false;
        TitleArea.Show = false;
        TextTray.Show = false;
        ActPotButton.Show = false;
        Debug.Log("I did an Action Potential");
        lastCameraPosition = new Vector3(10.42f, 10.54f, -6.54f);
        CameraController.ZoomToPosition(lastCameraPosition);
        TopWindow.WindowManager.OnUpdate -= new OnWindowUpdate(offset);
        TopWindow.WindowManager.OnUpdate -= new OnWindowUpdate(OnAP);
        TopWindow.WindowManager.OnUpdate += new OnWindowUpdate(OnAP);
        TopWindow.WindowManager.OnUpdate -= new OnWindowUpdate(VGCalOpen);
        TopWindow.WindowManager.OnUpdate += new OnWindowUpdate(VGCalOpen); 
        TextTray.Show = false;
        HighlightPool.HighlightWindow(ActPotButton, false);
    }

    /// <summary>
    /// Called on every window update; while the page is active, five updates raise membrane 0's
    /// charge by 500.
    /// </summary>
    private void OnAP(){
        if(active){
            SimulationManager.spaceContainer.membranes[0].charge += 100;
        }
    }

    /// <summary>
    /// Counterpart of OnAP, lowering membrane 0's charge by 100 per update while active, so the
    /// membrane is driven down whenever no action potential is running.
    /// </summary>
    private void offset() {
        if(active) {
            SimulationManager.spaceContainer.membranes[0].charge -= 100;
        }
    }

    /// <summary>
    /// Polled each update. The first update where the channel at position 8 reports open hooks the
    /// zoom-finished callback, zooms there, sets the tray text and VGCaOpen, then removes itself so
    /// this runs once per press.
    /// </summary>
    private void VGCalOpen() {
        if(active &&
            SimulationManager.spaceContainer.membranes[0].transportersInPositions[8].GetComponent<STCaVGChannel>().open) {
            Debug.Log("VGCalOpen");
            CameraController.singleton.OnFinishZoom += new CameraController.FinishZoom(HandleOnFinishZoom);
            lastCameraPosition = new Vector3(7.07f, 8.57f, -3.27f);
            CameraController.ZoomToPosition(lastCameraPosition);
            PageArrows[1].Show = false;
            SetTrayText("Section1.Page4.Line2");
            VGCaOpen = true;
            TopWindow.WindowManager.OnUpdate -= new OnWindowUpdate(VGCalOpen);
        }
    }

    /// <summary>
    /// Unsubscribes itself before acting, so later zooms on the page do not restart grading; it
    /// then shows the calcium arrow and starts the grading timer.
    /// </summary>
    private void HandleOnFinishZoom() {
        Debug.Log("Show vgCa Label");
        CameraController.singleton.OnFinishZoom -= new CameraController.FinishZoom(HandleOnFinishZoom);
        PageArrows[0].Show = true;
        progTimer.start();
    }
    

    /// <summary>
    /// While active and prog is 1, it ends the action potential (APOn false, so a later OnShow
    /// subscribes offset) and grades the choice. An empty CurrentText list or a first entry other
    /// than "0" writes "Incorrect." and fires the incorrect event; a first entry of "0" writes
    /// "Correct!". It then shows the results UI and the reset button.
    /// </summary>
    private void Progress() {
        if(active) {
            Debug.Log("prog is "+prog);
            if(prog==1) {
                MPMeter.Show = false;
                APOn = false;
                if(predictionData.get<GuideChoiceData>().CurrentText.Count > 0 && predictionData.get<GuideChoiceData>().CurrentText[0] == "0") {
                    dtManager.getDTManager().getText("Section1.Page4.Grade", true).RawValue = "Correct!";
                    OnCorrectPrediction.fire(this);
                } else {
                    dtManager.getDTManager().getText("Section1.Page4.Grade", true).RawValue = "Incorrect.";
                    OnIncorrectPrediction.fire(this);
                }
                SetTrayText("Section1.Page4.Line2");
                TitleArea.Show = true;
                TextTray.Show = true;
                Completed = true;
                VGCaOpen = false;
                ResetButton.Show = true;
            }
        }
    }

    /// <summary>
    /// Puts the page back to its pre-press state. Swapping OnAP for offset lets the charge fall
    /// again, and the camera returns to the same starting position the field initializer uses.
    /// </summary>
    private void Reset() {
        pageStarted = false;
        APOn = false;
        TextTray.Show = true;
        TitleArea.Show = true;
        ResetButton.Show = false;
        ActPotButton.Show = true;
        HighlightPool.HighlightWindow(ActPotButton, false);
        // Remove-then-add leaves a single offset subscription even if one is already attached.
        TopWindow.WindowManager.OnUpdate -= new OnWindowUpdate(offset);
        TopWindow.WindowManager.OnUpdate += new OnWindowUpdate(offset);
        TopWindow.WindowManager.OnUpdate -= new OnWindowUpdate(OnAP);
        for(int i = 0; i < 3; i++) {
            PageArrows[i].Show = false;
        }
        MPMeter.Show = false;
        prog = 1;
        lastCameraPosition = new Vector3(2.377348f, 5.611117f, -11.5f);
        CameraController.ZoomToPosition(lastCameraPosition);
    }

}
