/*
 * Runs a prediction page on ligand-gated sodium entry. Pressing the ligand button enables SNAREs,
 * makes the ligand channel at position 11 of membrane 1 pull ligands, and starts polling membrane
 * 1's charge each window update. The first binding zooms in, starts a 15000 backup timer and waits
 * for a sodium transport. FinalStep grades the stored prediction when membrane 1's charge passes
 * -50 or when the backup timer fires while the page is active. Separate fuse handlers for vesicles
 * 0 and 1 show release arrows, and OnAP raises membrane 0's charge every update while the page is
 * shown.
 */
using System;
using UnityEngine;
using static Castle.Defines;
using Castle.Generics;
using Castle.Utilities;
using Castle;
public class Section1_Page5Model:PostPrediction_SimPage {
    private cuiButton TimeSliderButton;
    private cuiButton ligandButton;
    /// <summary>
    /// Index meaning: 0 ligand, 1 sodium entry, 2 time, 3 Ach binding, 4 release by vesicle 1, 5
    /// release by vesicle 0; Reset hides all of them and then shows index 0.
    /// </summary>
    private cuiWindow[] PageArrows;

    private SimpleMainThreadTimer progTimer;
    private bool pageStarted = false;
    private bool timerOn = false;
    /// <summary>
    /// FinalStep counts the prediction correct only when the first CurrentText entry is "1".
    /// </summary>
    public ObjectPath predictionData = new ObjectPath();
    public dtTextAlias Grade = new dtTextAlias();

    int i=0;
    /// <summary>
    /// Fallback started by AchBind; if the voltage threshold is not reached, it calls
    /// ForceComplete. FinalStep and Reset stop it.
    /// </summary>
    private SimpleMainThreadTimer backup;

    public Section1_Page5Model() {

    }

    protected override void doneLoading() {
        base.doneLoading();

        loadUI();
    }

    private void loadUI() {
        ligandButton = TopWindow.getWindowByName("LigandButton") as cuiButton;
        ligandButton.onClickDelegate += new SenderDelegate<cuiButton>(SpawnLigand);

        PageArrows = new cuiWindow[6];
        PageArrows[0] = (cuiWindow)TopWindow.getWindowByName("LigandArrow");
        PageArrows[1] = (cuiWindow)TopWindow.getWindowByName("NaEnterArrow");
        PageArrows[2] = (cuiWindow)TopWindow.getWindowByName("TimeArrow");
        PageArrows[3] = (cuiWindow)TopWindow.getWindowByName("AchBind");
        PageArrows[4] = (cuiWindow)TopWindow.getWindowByName("AchRelease");
        PageArrows[5] = (cuiWindow)TopWindow.getWindowByName("AchRelease0");

        backup = new SimpleMainThreadTimer(15000, new Castle.Generics.Delegate(ForceComplete));
    }
    
    protected override void OnUIReset(cuiButton sender) {
        base.OnUIReset(sender);
        Debug.Log("I called my onUIReset function");
        // Base handling first, then the page-specific Reset that restores the button, arrows,
        // scene and fuse subscriptions.
        Reset();
    }

   

    protected override void OnPause(cuiButton sender) {
        base.OnPause(sender);
    }

    protected override void OnShow(cuiWindow sender, bool show) {
        base.OnShow(sender, show);
        if(show) {
            var choice = dtManager.getDTManager().getText("Section1.Page4.5.Choice", false);
            if(choice != null) {
                // Unlike the calcium page, the replacement starts from Value and writes the result
                // to RawValue, turning "Na+" into the "$Na" token.
                choice.RawValue = choice.Value.Replace("Na+", "$Na");
            }
            CameraController.ZoomToPosition(new Vector3(5.598138f, -0.3366871f, -12f), 30f);
            if(!pageStarted){
                HighlightPool.HighlightWindow(ligandButton,true);
            }
            TopWindow.WindowManager.OnUpdate += new OnWindowUpdate(OnAP);
            // A completed page opens on the close channel view that AchBind uses; otherwise it
            // opens on the starting view.
            if(Completed){
                 CameraController.ZoomToPosition(new Vector3(4.84f, -2.6f, -6.21f));
            } else {
                CameraController.ZoomToPosition(new Vector3(5.598138f, -0.3366871f, -12f), 30f);
            }
            if (!SimulationManager.singleton.STSceneLoaded) {
                SimulationManager.singleton.LoadSTScene();
            }

            for(int i = 0; i < SimulationManager.spaceContainer.vesicles.Count; i++) {
                SimulationManager.spaceContainer.vesicles[i].MoveToMembrane();
            }
            // These lines index vesicles 0 and 1, so the scene must hold at least two; hiding
            // detaches both handlers again.
            SimulationManager.spaceContainer.vesicles[0].OnFuseEvent += new Vesicle.FuseDelegate(OnVesicleFuse0);
            SimulationManager.spaceContainer.vesicles[1].OnFuseEvent += new Vesicle.FuseDelegate(OnVesicleFuse);
        } else {
            HighlightPool.HideAll();
            if (TopWindow.WindowManager != null){
                TopWindow.WindowManager.OnUpdate -= new OnWindowUpdate(OnAP);
            }
            SimulationManager.spaceContainer.vesicles[0].OnFuseEvent -= new Vesicle.FuseDelegate(OnVesicleFuse0);
            SimulationManager.spaceContainer.vesicles[1].OnFuseEvent -= new Vesicle.FuseDelegate(OnVesicleFuse);
        }
    }
    
    /// <summary>
    /// Vesicle 0 fused first: shows its release arrow, zooms out, and detaches both fuse handlers
    /// so a later fusion of either vesicle does nothing until Reset reattaches them.
    /// </summary>
    private void OnVesicleFuse0(){
   
            PageArrows[5].Show = true;
            
            CameraController.ZoomToPosition(new Vector3(0f, 0f, -19f)); 
            SimulationManager.spaceContainer.vesicles[0].OnFuseEvent -= new Vesicle.FuseDelegate(OnVesicleFuse0);
            SimulationManager.spaceContainer.vesicles[1].OnFuseEvent -= new Vesicle.FuseDelegate(OnVesicleFuse);

        
    }

    /// <summary>
    /// Same as OnVesicleFuse0 for vesicle 1, showing arrow 4 instead of arrow 5.
    /// </summary>
    private void OnVesicleFuse() {
            PageArrows[4].Show = true;
            
            CameraController.ZoomToPosition(new Vector3(0f, 0f, -19f)); 
            SimulationManager.spaceContainer.vesicles[0].OnFuseEvent -= new Vesicle.FuseDelegate(OnVesicleFuse0);
            SimulationManager.spaceContainer.vesicles[1].OnFuseEvent -= new Vesicle.FuseDelegate(OnVesicleFuse);

        
    }

    /// <summary>
    /// Attached on show and detached on hide; adds 100 to membrane 0's charge per update while
    /// active.
    /// </summary>
    private void OnAP() {
        if(active) {
            SimulationManager.spaceContainer.membranes[0].charge += 100;
        }

    }

    /// <summary>
    /// Starts the run. The button is disabled and hidden so it cannot fire again before Reset. The
    /// channel's bind event is hooked before pullLigands is set, so the first binding is caught.
    /// VoltageMet is attached to TopWindow.OnUpdateEvent, not to the window manager event used by
    /// OnAP.
    /// </summary>
    private void SpawnLigand(cuiWindow sender) {

        pageStarted = true;
        HighlightPool.HighlightWindow(ligandButton, false);
        PageArrows[0].Show = false;
        TextTray.Show = false;
        CameraController.ZoomToPosition(new Vector3(-0.39f, 3.48f, -12f)); 
        ligandButton.State = cuiButton.ButtonState.Disabled;
        ligandButton.Show = false;
        timerOn = true;
        SimulationManager.spaceContainer.EnableAllSnares();
        SimulationManager.spaceContainer.membranes[1].transportersInPositions[11].GetComponent<STNaLigandChannel>().BindLigandEvent += new STTransporter.TransporterBindDelegate(AchBind); 
        SimulationManager.spaceContainer.membranes[1].transportersInPositions[11].GetComponent<STNaLigandChannel>().pullLigands = true;
        TopWindow.OnUpdateEvent += new OnWindowUpdate(VoltageMet); 
        
       
    }
    
        
       /// <summary>
       /// Handles only the first binding, because it unsubscribes itself. It then waits for the
       /// channel's end-of-transport event, starts the backup timer, shows the binding arrow and
       /// enables every ligand on membrane 1.
       /// </summary>
       private void AchBind(STTransporter sender, GameObject bound) {
        if(active) {
            CameraController.ZoomToPosition(new Vector3(4.84f, -2.6f, -6.21f)); 

            SimulationManager.spaceContainer.membranes[1].transportersInPositions[11].GetComponent<STNaLigandChannel>().BindLigandEvent -= new STTransporter.TransporterBindDelegate(AchBind);
            
              SimulationManager.spaceContainer.membranes[1].transportersInPositions[11].GetComponent<STNaLigandChannel>().EndTransportEvent += new STTransporter.TransporterDelegate(NaPass); 
            backup.start();
            PageArrows[3].Show = true;
            SimulationManager.spaceContainer.EnableAllLigandsOnMembrane(SimulationManager.spaceContainer.membranes[1]);
        }
        }

    /// <summary>
    /// The first finished transport through the channel shows the sodium-entry arrow, then the
    /// handler detaches so later transports don't repeat it.
    /// </summary>
    private void NaPass(STTransporter sender) {
        if(active) {
            PageArrows[1].Show = true;
            SimulationManager.spaceContainer.membranes[1].transportersInPositions[11].GetComponent<STNaLigandChannel>().EndTransportEvent -= new STTransporter.TransporterDelegate(NaPass); 
        }

    }

    /// <summary>
    /// Hides the time arrow.
    /// </summary>
    private void SliderButton(cuiButton sender) {
        PageArrows[2].Show = false;
    }

    /// <summary>
    /// Polled each update; the comparison is strict, so a charge of -50 does not finish the page
    /// but -49 does. FinalStep detaches this poll.
    /// </summary>
    private void VoltageMet() {
        if(SimulationManager.spaceContainer.membranes[1].charge > -50) {
            FinalStep();
        }
    }

    /// <summary>
    /// Does nothing if the page is hidden when the backup fires, and nothing restarts the timer
    /// afterwards.
    /// </summary>
    private void ForceComplete() {
        if(active) {
            FinalStep();
        }
    }
     
    /// <summary>
    /// Stops the backup first so ForceComplete cannot grade a second time. An empty choice list, or
    /// a first entry other than "1", is graded "Incorrect."; a first entry of "1" is graded
    /// "Correct!".
    /// </summary>
    private void FinalStep() {
        backup.stop();
        if (!Completed) {
            Completed = true;
        }
        if (predictionData.get<GuideChoiceData>().CurrentText.Count > 0 && predictionData.get<GuideChoiceData>().CurrentText[0] == "1") {
            dtManager.getDTManager().getText("Section1.Page5.Grade", true).RawValue = "Correct!";
            OnCorrectPrediction.fire(this);
        } else {
            dtManager.getDTManager().getText("Section1.Page5.Grade", true).RawValue = "Incorrect.";
            OnIncorrectPrediction.fire(this);
        }
        if(TopWindow != null) {
            TextTray.Show = true;
            SetTrayText("Section1.Page5.Line2");
            TopWindow.OnUpdateEvent -= new OnWindowUpdate(VoltageMet);
            
        }

    }

    /// <summary>
    /// Rebuilds the starting state: the scene is reset and vesicles return to the membrane.
    /// </summary>
    private void Reset() {
         backup.stop();
        ligandButton.State = cuiButton.ButtonState.Normal;
        ligandButton.Show = true;

        for(int i = 0; i < PageArrows.Length; i++) {
            PageArrows[i].Show = false;
        }

        PageArrows[0].Show = true; 
        HighlightPool.HighlightWindow(ligandButton, true);       

        
        SimulationManager.singleton.ResetSTScene();
        for(int i = 0; i < SimulationManager.spaceContainer.vesicles.Count; i++) {
            SimulationManager.spaceContainer.vesicles[i].MoveToMembrane();
        }
        CameraController.ZoomToPosition(new Vector3(5.598138f, -0.3366871f, -12f), 30f);
        // Remove-then-add leaves one subscription per vesicle whether or not a handler was still
        // attached.
        SimulationManager.spaceContainer.vesicles[0].OnFuseEvent -= new Vesicle.FuseDelegate(OnVesicleFuse0);
        SimulationManager.spaceContainer.vesicles[1].OnFuseEvent -= new Vesicle.FuseDelegate(OnVesicleFuse);
        SimulationManager.spaceContainer.vesicles[0].OnFuseEvent += new Vesicle.FuseDelegate(OnVesicleFuse0);
        SimulationManager.spaceContainer.vesicles[1].OnFuseEvent += new Vesicle.FuseDelegate(OnVesicleFuse);

    }


}
