/*
 * Demonstrates an action potential opening a calcium channel. Before the press, offset lowers
 * membrane 0's charge each update. Pressing the button hides the intro UI, listens for the
 * voltage-gated calcium channel at position 12 of membrane 0 to open, and starts a 2000 timer
 * whose callback swaps offset for OnAP. When the channel opens, HLCa shows the calcium arrow and
 * starts endTimer, whose End marks the page completed. OnUIReset restores UI, scene, camera and
 * the offset handler.
 */
using System;
using UnityEngine;
using static Castle.Defines;
using Castle.Generics;
using Castle.Utilities;
using Castle;
public class Section2_Page2Model : SimPage {
    private cuiButton ActPotButton;
    private cuiWindow MPMeter;
    private cuiWindow[] PageArrows;

    private SimpleMainThreadTimer endTimer;
    private int i = 0;
    /// <summary>
    /// Created anew on each press, so it is null until the first press; OnUIReset and the hide path
    /// check for that before stopping it.
    /// </summary>
    private SimpleMainThreadTimer actPotTimer;
    public Section2_Page2Model() {

    }

    protected override void doneLoading() {
        base.doneLoading();
        loadUI();
    }

    private void loadUI() {
        ActPotButton = TopWindow.getWindowByName("ActPotButton") as cuiButton;
        ActPotButton.onClickDelegate += new SenderDelegate<cuiButton>(ActPot);

        // Only indices 0 (sodium arrow) and 1 (calcium arrow) are filled, and OnUIReset's loop
        // covers just those two.
        PageArrows = new cuiWindow[3];
        PageArrows[0] = (cuiWindow)TopWindow.getWindowByName("NaArrow");
        PageArrows[1] = (cuiWindow)TopWindow.getWindowByName("CaArrow");

        // Started by HLCa once the channel opens; when it fires, End marks the page completed.
        endTimer = new SimpleMainThreadTimer(2000, new Castle.Generics.Delegate(End));
    }

    protected override void OnPause(cuiButton sender) {
        base.OnPause(sender);


    }

    protected override void OnUIReset(cuiButton sender) {
        base.OnUIReset(sender);
        for(int i = 0; i < 2; i++) {
            PageArrows[i].Show = false;
        }
        TitleArea.Show = true;
        TextTray.Show = true;
        ActPotButton.Show = true;

        // The scene is reset and vesicles return to the membrane, as on a first show.
        SimulationManager.singleton.ResetSTScene();
        for(int i = 0; i < SimulationManager.spaceContainer.vesicles.Count; i++) {
            SimulationManager.spaceContainer.vesicles[i].MoveToMembrane();
        }

        CameraController.ZoomToPosition(new Vector3(1.165848f, 4.55007f, -18f), 30f);

        if (actPotTimer != null){
            actPotTimer.stop();
        }

        // Detaches OnAP and leaves a single offset subscription, so the charge falls again until
        // the next press.
        TopWindow.WindowManager.OnUpdate -= new OnWindowUpdate(OnAP);
        TopWindow.WindowManager.OnUpdate -= new OnWindowUpdate(offset);
        TopWindow.WindowManager.OnUpdate += new OnWindowUpdate(offset);

    }

    protected override void OnTest(cuiButton sender) {
        base.OnTest(sender);
        i++;
    }

    protected override void OnShow(cuiWindow sender, bool show) {
        base.OnShow(sender, show);
        if(show) {
            if(!SimulationManager.singleton.STSceneLoaded) {
                // When the scene isn't loaded, this page resets it rather than calling
                // LoadSTScene.
                SimulationManager.singleton.ResetSTScene();
                for(int i = 0; i < SimulationManager.spaceContainer.vesicles.Count; i++) {
                    SimulationManager.spaceContainer.vesicles[i].MoveToMembrane();
                }
               


            }
            CameraController.ZoomToPosition(new Vector3(1.165848f, 4.55007f, -18f), 30f);
            CameraController.ZoomToPosition(new Vector3(1.165848f, 4.55007f, -18f), 30f);
 
            // offset runs from the moment the page shows, lowering the charge each update until
            // ActPotTimerFire swaps in OnAP.
            TopWindow.WindowManager.OnUpdate -= new OnWindowUpdate(offset);
            TopWindow.WindowManager.OnUpdate += new OnWindowUpdate(offset);
            

        } else {
            HighlightPool.HideAll();

            TopWindow.WindowManager.OnUpdate -= new OnWindowUpdate(OnAP);
            if (actPotTimer != null){
                actPotTimer.stop();
            }
        }
    }

    /// <summary>
    /// Runs when actPotTimer fires, after the press: replaces offset with OnAP, with the remove
    /// before the add keeping OnAP subscribed once.
    /// </summary>
    private void ActPotTimerFire() {
    if(TopWindow != null) {
        TopWindow.WindowManager.OnUpdate -= new OnWindowUpdate(offset);
        TopWindow.WindowManager.OnUpdate -= new OnWindowUpdate(OnAP);
        TopWindow.WindowManager.OnUpdate += new OnWindowUpdate(OnAP);      
        }
    }

    private void ActPot(cuiButton sender) {
        

        TitleArea.Show = false;
        TextTray.Show = false;
        ActPotButton.Show = false;

        CameraController.ZoomToPosition(new Vector3(6.5f, 9.5f, -8.67f)); 
        // Hooked before the timer starts OnAP, so the channel opening caused by the rising charge
        // is caught.
        SimulationManager.spaceContainer.membranes[0].transportersInPositions[12].GetComponent<STCaVGChannel>().OnOpenEvent += new MoleculeInterationObject.IonStuffDelegate(HLCa);
         
        
        actPotTimer = new SimpleMainThreadTimer(2000, new Castle.Generics.Delegate(ActPotTimerFire));
        
        actPotTimer.start();
        PageArrows[0].Show = false;
        
    }

    /// <summary>
    /// Adds 100 to membrane 0's charge on each update while active.
    /// </summary>
    private void OnAP() {
        if(active) {
            SimulationManager.spaceContainer.membranes[0].charge += 100;
        }
    }

    /// <summary>
    /// Subtracts 100 per update while active, the opposite of OnAP.
    /// </summary>
    private void offset() {
        if(active) {
            SimulationManager.spaceContainer.membranes[0].charge -= 100;
        }
    }

    /// <summary>
    /// Unsubscribes itself, so it responds to the first opening after each press only.
    /// </summary>
    private void HLCa() {
        PageArrows[1].Show = true;        
        SimulationManager.spaceContainer.membranes[0].transportersInPositions[12].GetComponent<STCaVGChannel>().OnOpenEvent -= new MoleculeInterationObject.IonStuffDelegate(HLCa);
        endTimer.start();
    }

    private void End() {
        Debug.Log("I'm done");
        if(!Completed) {
        Completed = true;
        }
    }

}
