/*
 * Drives a two-step sequence on membrane 1 through GoToStep, which uses step as a counter. When
 * the camera finishes zooming, step 0 turns on pulling at six ligand channels and hooks OnBind to
 * the channel at position 11. A bind there calls GoToStep again: step 1 shows the bind arrow,
 * changes the tray text and hooks WaitForNaEntry, which completes the page on the next active
 * update. OnShow and OnUIReset both rebuild the scene and arm the zoom handler, and hiding the
 * page unhooks the handlers and restores esterase detection.
 */
using UnityEngine;
using System.Xml.Serialization;
using Castle;
using Castle.Generics;
using Castle.Utilities;

public class Section4_Page2Model : SimPage {
    /// <summary>
    /// Found by name in loadUI. LigandArrow shows until the channels start pulling, and
    /// LigandBindArrow appears after the bind.
    /// </summary>
    cuiWindow LigandArrow;
    cuiWindow LigandBindArrow;
    cuiWindow OpenArrow;
    /// <summary>
    /// Set while OnBind is hooked to the position-11 channel, so that hiding the page unhooks it
    /// only when needed.
    /// </summary>
    bool listenBind;
    bool listenOpen;
    /// <summary>
    /// Selects the case in GoToStep: 0 waits for the zoom and 1 waits for a bind. At 2 or more the
    /// switch does nothing and the count keeps rising.
    /// </summary>
    int step;

    public Section4_Page2Model(){
        
    }

    /// <summary>
    /// loadUI runs before base.start, so the arrow fields are set before any base start-up work.
    /// </summary>
    public override void start() {
        loadUI();
        base.start();
    }

    void loadUI() {
        LigandArrow = TopWindow.getWindowByName("LigandArrow");
        LigandBindArrow = TopWindow.getWindowByName("LigandBindArrow");
        OpenArrow = TopWindow.getWindowByName("OpenArrow");
    }

    protected override void OnPause(cuiButton sender) {
        base.OnPause(sender);
    }

    protected override void OnUIReset(cuiButton sender) {
        base.OnUIReset(sender);
        // The camera jumps to a fixed base point first, so the zoom that follows always starts
        // from the same place.
        CameraController.singleton.MoveCameraToPositionImmediate(new Vector3(0,0,-12));
        CameraController.ZoomToPosition(new Vector3(4.712253f, -4.562615f, -12), 30);
        step = 0;
        // Removing the handler before adding it keeps a single GoToStep subscription, even when
        // reset is pressed repeatedly or OnShow has already subscribed.
        CameraController.singleton.OnFinishZoom -= GoToStep;
        CameraController.singleton.OnFinishZoom += GoToStep;
        InitialSimSetup();
        // The channels stay idle until the zoom ends, at which point step 0 of GoToStep turns them
        // on.
        EnableLigandChannels(false);
        LigandArrow.Show = true;
        LigandBindArrow.Show = false;
        OpenArrow.Show = false;
        SetTrayText("Section4.Page2.Line1");
    }

    protected override void OnShow(cuiWindow sender, bool show) {
        if (show) {
            InitialSimSetup();
            CameraController.ZoomToPosition(new Vector3(4.712253f, -4.562615f, -12), 30);
            step = 0;
            if (step == 0) {
                EnableLigandChannels(false);
                // GoToStep runs when the zoom started above finishes, doing the step 0 work.
                CameraController.singleton.OnFinishZoom += GoToStep;
            }
            // Esterase detection on membrane 1 is off while this page is shown and is switched
            // back on when the page hides.
            SimulationManager.spaceContainer.SetAchEsteraseDetectOnMembrane(SimulationManager.spaceContainer.membranes[1], false);
        }
        else {
            HighlightPool.HideAll();
            // Unhooks OnBind only if step 0 hooked it and step 1 has not already removed it.
            if(listenBind)
                SimulationManager.spaceContainer.membranes[1].transportersInPositions[11].GetComponent<STNaLigandChannel>().BindLigandEvent -= OnBind;

            SimulationManager.spaceContainer.SetAchEsteraseDetectOnMembrane(SimulationManager.spaceContainer.membranes[1], true);
            CameraController.singleton.OnFinishZoom -= GoToStep;
        }
    }

    /// <summary>
    /// Resets the scene and spawns ten Ach particles at each of region 0's first three spawn
    /// points, 30 in all.
    /// </summary>
    void InitialSimSetup() {
        SimulationManager.singleton.ResetSTScene();
        SimulationManager.singleton.Spawn(10, ParticleFactory.ParticleEnum.Ach, SimulationManager.spaceContainer.regions[0], SimulationManager.spaceContainer.regions[0].spawnPoints[0]);
        SimulationManager.singleton.Spawn(10, ParticleFactory.ParticleEnum.Ach, SimulationManager.spaceContainer.regions[0], SimulationManager.spaceContainer.regions[0].spawnPoints[1]);
        SimulationManager.singleton.Spawn(10, ParticleFactory.ParticleEnum.Ach, SimulationManager.spaceContainer.regions[0], SimulationManager.spaceContainer.regions[0].spawnPoints[2]);      
    }

    /// <summary>
    /// Sets pullLigands on the STNaLigandChannel at membrane 1 positions 4, 6, 8, 9, 11 and 13,
    /// passing the argument straight through.
    /// </summary>
    void EnableLigandChannels(bool enable) {
        SimulationManager.spaceContainer.membranes[1].transportersInPositions[4].GetComponent<STNaLigandChannel>().pullLigands = enable;
        SimulationManager.spaceContainer.membranes[1].transportersInPositions[6].GetComponent<STNaLigandChannel>().pullLigands = enable;
        SimulationManager.spaceContainer.membranes[1].transportersInPositions[8].GetComponent<STNaLigandChannel>().pullLigands = enable;
        SimulationManager.spaceContainer.membranes[1].transportersInPositions[9].GetComponent<STNaLigandChannel>().pullLigands = enable;
        SimulationManager.spaceContainer.membranes[1].transportersInPositions[11].GetComponent<STNaLigandChannel>().pullLigands = enable;
        SimulationManager.spaceContainer.membranes[1].transportersInPositions[13].GetComponent<STNaLigandChannel>().pullLigands = enable;
    }

    void GoToStep() {
        // An inactive page ignores the callback and does not advance step, so a zoom that finishes
        // on another page leaves this sequence untouched.
        if (active) {
            switch (step) {
                case 0: // Ligand Channel attract Ligands
                    EnableLigandChannels(true);
                    LigandArrow.Show = false;
                    listenBind = true;
                    // Only the channel at position 11 is watched. A bind there calls OnBind, which
                    // re-enters GoToStep with step 1.
                    SimulationManager.spaceContainer.membranes[1].transportersInPositions[11].GetComponent<STNaLigandChannel>().BindLigandEvent += OnBind;
                break;

                case 1: // Ligand bind
                    listenBind = false;
                    LigandBindArrow.Show = true;
                    TextTray.Show = true;
                    SetTrayText("Section4.Page2.Line2");
                    SimulationManager.spaceContainer.membranes[1].transportersInPositions[11].GetComponent<STNaLigandChannel>().BindLigandEvent -= OnBind;
                    // WaitForNaEntry completes the page on the first update that finds it active.
                    TopWindow.OnUpdateEvent += WaitForNaEntry;
                break;
            }
            // Runs after either case: the first zoom moves step from 0 to 1 and a bind moves it
            // from 1 to 2. A later call at 2 or more only raises the count.
            step += 1;
        }
    }

    /// <summary>
    /// Forwards the bind into the step sequence; the transporter and bound object are not read.
    /// </summary>
    void OnBind(STTransporter trans, GameObject obj) {
        GoToStep();
    }

    void WaitForNaEntry() {
        if (active) {
            // Unhooks the bind handler, completes the page and removes itself from the update
            // event, so it runs once per subscription.
            SimulationManager.spaceContainer.membranes[1].transportersInPositions[11].GetComponent<STNaLigandChannel>().BindLigandEvent -= OnBind;
            Completed = true;
            TopWindow.OnUpdateEvent -= WaitForNaEntry;
        }
    }
}
