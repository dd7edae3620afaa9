/*
 * Walks through the Ca pump at membrane 0 position 9 on the post-fusion scene. After the zoom
 * ends, the pump arrow appears, three Ca and three ATP particles are spawned in region 1, pulling
 * is enabled on membrane 0's Ca ATPases, and the page waits for that pump to start a transport.
 * The first transport, or failSafe firing first, swaps the pump arrow for the Ca arrow, spawns two
 * more Ca and completes the page. While shown, -70 is added to membrane 0 charge on every active
 * update.
 */
using UnityEngine;
using System.Xml.Serialization;
using Castle;
using Castle.Generics;
using Castle.Utilities;

public class Section6_Page0_2Model : SimPage {
    cuiWindow CaArrow;
    cuiWindow CaPumpArrow;
    Vesicle ves;
    /// <summary>
    /// Calls OnFailSafe when it fires. It is started only on shows that happen before completion.
    /// </summary>
    SimpleMainThreadTimer failSafe;


    public Section6_Page0_2Model(){

    }

    public override void start() {
        loadUI();
        base.start();
    }

    void loadUI() {
        CaArrow = TopWindow.getWindowByName("CaArrow");
        CaPumpArrow = TopWindow.getWindowByName("CaPumpArrow");
        failSafe = new SimpleMainThreadTimer(10000, OnFailSafe);
    }

    protected override void OnPause(cuiButton sender) {
        base.OnPause(sender);
    }

    protected override void OnUIReset(cuiButton sender) {
        base.OnUIReset(sender);
        SetTrayText("Section6.Page0_2.Line1");
        CaArrow.Show = false;
        CaPumpArrow.Show = false;
        SimulationManager.singleton.ResetSTScene_PostFusion();
        // Before completion, reset also moves vesicle 1 to the membrane; after completion, vesicle
        // 1 is left where the reset put it.
        if (!Completed) {
            SimulationManager.spaceContainer.vesicles[1].MoveToMembrane();
        }
    }

    protected override void OnShow(cuiWindow sender, bool show) {
        if (show) {
            CameraController.ZoomToPosition(new Vector3(2.25f, 4.8f, -8f), 30);
            if (!SimulationManager.singleton.STSceneLoaded_PostFusion) {
                SimulationManager.singleton.ResetSTScene_PostFusion();
            }

            // A completed page skips the zoom-triggered pump demo and the timer, and shows only
            // the scene and the charge handler.
            if (!Completed) {
                CameraController.singleton.OnFinishZoom += OnCamFinishMove;
                failSafe.start();
            }
            TopWindow.OnUpdateEvent += OnAP;
            ik.Show = false;
        }
        else {
            HighlightPool.HideAll();
            // Unhooked on every hide, whether or not OnCamFinishMove ever hooked it.
            SimulationManager.spaceContainer.membranes[0].transportersInPositions[9].GetComponent<STCaATPase>().StartTransportEvent -= OnSTCaATPasePass;
            CameraController.singleton.OnFinishZoom -= OnCamFinishMove;
            TopWindow.OnUpdateEvent -= OnAP;
        }
    }

    void OnCamFinishMove() {
        CaPumpArrow.Show = true;

        SimulationManager.spaceContainer.membranes[0].transportersInPositions[9].GetComponent<STCaATPase>().StartTransportEvent += OnSTCaATPasePass;
        SimulationManager.singleton.Spawn(3, ParticleFactory.ParticleEnum.Ca, SimulationManager.spaceContainer.regions[1], new Vector3(0.13f, 9.8f, 0));
        SimulationManager.singleton.Spawn(3, ParticleFactory.ParticleEnum.ATP, SimulationManager.spaceContainer.regions[1], new Vector3(0.13f, 9.8f, 0));

        SimulationManager.spaceContainer.EnablePullOnAllCaATPaseOnMembrane(SimulationManager.spaceContainer.membranes[0]);
        // Removing itself stops a later zoom from repeating the spawns while the page stays shown.
        CameraController.singleton.OnFinishZoom -= OnCamFinishMove;
    }

    void OnAP() {
        if (active)
            SimulationManager.spaceContainer.membranes[0].charge += -70;
    }

    void OnSTCaATPasePass(STTransporter trans) {
        CaPumpArrow.Show = false;
        CaArrow.Show = true;

        // Unhooking here means only the first transport is handled.
        SimulationManager.spaceContainer.membranes[0].transportersInPositions[9].GetComponent<STCaATPase>().StartTransportEvent -= OnSTCaATPasePass;
        SimulationManager.singleton.Spawn(2, ParticleFactory.ParticleEnum.Ca, SimulationManager.spaceContainer.regions[1], new Vector3(0.13f, 9.8f, 0));

        Completed = true;
    }

    /// <summary>
    /// OnSTCaATPasePass accepts a null transporter because it never reads it. After a real pass
    /// Completed is already true and nothing repeats. An inactive page is marked completed without
    /// the arrow swap.
    /// </summary>
    void OnFailSafe() {
        if (!Completed && active)
            OnSTCaATPasePass(null);
        Completed = true;
    }

}
