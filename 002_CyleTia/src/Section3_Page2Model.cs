/*
 * Each show zooms in, attaches OnAP to raise membrane 0's charge per update, starts a 3000 timer,
 * brings vesicle 1 to the membrane and disables Ca-ATPase pulling on membrane 0. When the timer
 * fires, End marks the page completed and, while still active, enables SNAREs and shows the
 * vesicle arrow. Hiding detaches OnAP, decouples vesicle 1 and disables SNAREs, so the setup
 * repeats on the next show.
 */
using System;
using UnityEngine;
using static Castle.Defines;
using Castle.Generics;
using Castle.Utilities;

using Castle;
public class Section3_Page2Model:SimPage {
    private SimpleMainThreadTimer endTimer;
    private cuiWindow vesArrow;
    int i = 0;
    public Section3_Page2Model() {

    }

    protected override void doneLoading() {
        base.doneLoading();
        loadUI();
    }

    private void loadUI() {
        vesArrow = TopWindow.getWindowByName("VesArrow");
        endTimer = new SimpleMainThreadTimer(3000, new Castle.Generics.Delegate(End));

    }

    /// <summary>
    /// Loads the scene if needed before resetting it, then reapplies the same vesicle and Ca-ATPase
    /// setup that OnShow uses.
    /// </summary>
    protected override void OnUIReset(cuiButton sender) {
        base.OnUIReset(sender);

        if(!SimulationManager.singleton.STSceneLoaded) {
            SimulationManager.singleton.LoadSTScene();
        }

        SimulationManager.singleton.ResetSTScene();
        SimulationManager.spaceContainer.vesicles[1].MoveToMembrane();

        CameraController.ZoomToPosition(new Vector3(5.685542f, 8.124603f, -8f), 30f);

        SimulationManager.spaceContainer.DisablePullOnAllCaATPaseOnMembrane(SimulationManager.spaceContainer.membranes[0]);

        // SNAREs come back only for a completed page; before completion, End enables them when the
        // timer fires.
        if(Completed) {
            SimulationManager.spaceContainer.EnableAllSnares();
        }
        ik.Show = false;
    }

    protected override void OnTest(cuiButton sender) {
        base.OnTest(sender);
        i++;
    }

    protected override void OnShow(cuiWindow sender, bool show) {
        if(show) {
            CameraController.ZoomToPosition(new Vector3(3.985542f, 7.024603f, -8f), 30f);
            TopWindow.WindowManager.OnUpdate += new OnWindowUpdate(OnAP);
            // Restarted on every show, so End follows each show by 3000.
            endTimer.start();
            if(!SimulationManager.singleton.STSceneLoaded) {
                SimulationManager.singleton.LoadSTScene();
            }
            // Hiding the page decouples vesicle 1, so each show sends it to the membrane again.
            SimulationManager.spaceContainer.vesicles[1].MoveToMembrane();

            SimulationManager.spaceContainer.DisablePullOnAllCaATPaseOnMembrane(SimulationManager.spaceContainer.membranes[0]);
            ik.Show = false;
        } else {
            HighlightPool.HideAll();
            TopWindow.WindowManager.OnUpdate -= new OnWindowUpdate(OnAP);
            SimulationManager.spaceContainer.vesicles[1].Decouple();
            SimulationManager.spaceContainer.DisableAllSnares();
        }
    }

    private void OnAP() {
        if(active) {
            SimulationManager.spaceContainer.membranes[0].charge += 100;
        }
    }

    /// <summary>
    /// Completed is set even if the page was hidden before the timer fired; the SNARE and arrow
    /// steps run only while active.
    /// </summary>
    private void End() {
        if(!Completed) {
            Completed = true;
        }
        if(active) {
            SimulationManager.spaceContainer.EnableAllSnares();
            if(TopWindow!=null){
                vesArrow.Show = true;
                ik.Show = true;
        }}
    }

}
