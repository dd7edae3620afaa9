/*
 * Runs a drag-and-drop exercise in which the user drags a diamond widget onto three drop targets
 * in turn while a spawned Ach molecule is steered to follow it. When shown and not yet completed,
 * the page grades the earlier prediction, respawns the scene, and turns on ligand detection for a
 * single esterase slot. SimSetup spawns three Ach, and AfterAchSpawn steers the third one once all
 * three exist. Drag callbacks project the diamond's screen position into the scene as the
 * molecule's seek target. Each time the followed molecule reads as null, ValidateDrag moves to the
 * next target and esterase, and the third such step completes the page and fires the prediction
 * event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Castle;
using Castle.Units;
using Castle.Generics;
using Castle.Utilities;

public class Section6_Page2Model : PostPrediction_SimPage {

    public dtTextAlias Grade = new dtTextAlias();
    private bool pageComplete = false;
    /// <summary>
    /// Resolved to GuideChoiceData, in both OnShow and ValidateDrag; a prediction counts as correct
    /// only when CurrentText is non-empty and its first entry is "1".
    /// </summary>
    public ObjectPath predictionDataPath = new ObjectPath();
    /// <summary>
    /// Counts the drops still to make, falling 3→2→1→0. At 2 the second target and esterase slot 12
    /// become active, at 1 the third target and slot 7, and at 0 the page completes.
    /// </summary>
    private int AchLeft = 3;
    private bool FollowDiamond = false;
   

    private cuiButton pause, DragDiamond;
    private cuiWindow target;
    private cuiStylerAnchorVector3 DragAnchor;

    public WindowPath MembraneCameraPath = new WindowPath();
    private bool tutShown = false;
    /// <summary>
    /// Holds the DragTo1..DragTo3 windows; as AchLeft falls, the code shows the next one and hides
    /// the one before.
    /// </summary>
    private cuiWindow[] targetDiamond = new cuiWindow[3];
    private cuiWindow tutClickHere, tutDragHere;
    /// <summary>
    /// Calls ShowTut after the 2000 delay it is built with; OnShow starts it and hiding the page
    /// stops it.
    /// </summary>
    private SimpleMainThreadTimer tutTimer;

    /// <summary>
    /// m1 is the molecule currently being steered. resetForce keeps its maxForce from before Seek
    /// raised it, so stopping a drag or hiding the page can restore that force.
    /// </summary>
    STMolecule m1;
    float resetForce;
    int i;

    /// <summary>
    /// Looked up once by name from Camera.allCameras, on the first setSTMposition call, and reused
    /// afterwards.
    /// </summary>
    Camera dragCam;
    protected override void doneLoading() {
        base.doneLoading();
        loadUI();
    }

    /// <summary>
    /// Runs from doneLoading because every window here is found by name under TopWindow. It wires
    /// the drag callbacks, including validateStop, which decides each drop.
    /// </summary>
    private void loadUI() {
        DragDiamond = TopWindow.getWindowByName("DragDiamond") as cuiButton;
        WindowDragNDrop drag = new WindowDragNDrop(DragDiamond);
        drag.validateStop += ValidateDrag;
        drag.onStart += OnStartDrag;
        drag.onStop += OnStopDrag;
        drag.onMove += OnUpdateDrag;

        targetDiamond[0] = TopWindow.getWindowByName("DragTo1");
        targetDiamond[1] = TopWindow.getWindowByName("DragTo2");
        targetDiamond[2] = TopWindow.getWindowByName("DragTo3");
        target = targetDiamond[0];

        tutClickHere = TopWindow.getWindowByName("ClickHereLabel");
        tutDragHere = TopWindow.getWindowByName("DragHereLabel");
        tutTimer = new SimpleMainThreadTimer(2000, ShowTut);
        // OnStartDrag clears this anchor so the diamond can move freely, and ValidateDrag points
        // it at the drop window.
        DragAnchor = ((cuiWindow)DragDiamond).getStylerByType<cuiStylerAnchorVector3>();
    }

    /// <summary>
    /// Checks active and TopWindow because the timer can fire after the page is hidden. HideTut is
    /// subscribed to the diamond's click, so the first click hides the label and unsubscribes
    /// itself.
    /// </summary>
    private void ShowTut() {
        if (active && TopWindow != null) {
            tutClickHere.Show = true;
            tutClickHere.getWindowByName("Comment").Show = true;
            tutShown = true;
            DragDiamond.onClickDelegate += HideTut;
        }
    }

    private void HideTut(cuiButton sender) {
        tutClickHere.Show = false;
        DragDiamond.onClickDelegate -= HideTut;
    }

    protected override void OnPause(cuiButton sender) {
        base.OnPause(sender);
    }

    /// <summary>
    /// Starts the round over: three drops left, the first target shown, and a fresh spawn of
    /// molecules.
    /// </summary>
    protected override void OnUIReset(cuiButton sender) {
        base.OnUIReset(sender);

        FollowDiamond = true;
        DragDiamond.Show = true;
        AchLeft = 3;
        target = targetDiamond[0];
        SimSetup();
        TextTray.Show = true;
        targetDiamond[0].Show = true;
    }
    protected override void OnTest(cuiButton sender) {
        base.OnTest(sender);
        i++;

    }

    protected override void OnShow(cuiWindow sender, bool show) {
        if(show) {
            // Rewrites the stored text of the Page1 choice, replacing every "Na+" with "$Na" in
            // its raw value.
            dtTextInterface aloha = dtManager.getDTManager().getText("Section6.Page1.5.Choice");
            if(aloha != null) {
                aloha.RawValue = aloha.Value.Replace("Na+", "$Na");
            }
            FollowDiamond = true;
            CameraController.ZoomToPosition(new Vector3(-0.333758f, -4.281506f, -13.0f), 30f);
            if(!Completed) {
                targetDiamond[0].Show = true;
                SimSetup();
                // Writes the grade text from the prediction; anything other than a first entry of
                // "1", including an empty list, gives "Incorrect.".
                if(predictionDataPath.get<GuideChoiceData>().CurrentText.Count > 0 && predictionDataPath.get<GuideChoiceData>().CurrentText[0] == "1") {//correct
                    dtManager.getDTManager().getText("Section6.Page2.Grade", true).RawValue = "Correct!";
                } else {//incorrect
                    dtManager.getDTManager().getText("Section6.Page2.Grade", true).RawValue = "Incorrect.";
                }
                // Disables every ligand and esterase on membrane 1, then turns detection back on
                // only for transporter slot 10, which matches the first target.
                SimulationManager.spaceContainer.DisableAllLigandsOnMembrane(SimulationManager.spaceContainer.membranes[1]);
                SimulationManager.spaceContainer.DisableAllAchEst(SimulationManager.spaceContainer.membranes[1]);
                SimulationManager.spaceContainer.membranes[1].transportersInPositions[10].GetComponent<AchEsterase>().detectLigands = true;
                // The tutorial is scheduled only until it has been shown once.
                if(tutShown == false)
                    tutTimer.start();
                // Subscribed on show and removed on hide, so UpdateZoom runs only while the page
                // is visible.
                TopWindow.OnUpdateEvent += UpdateZoom;
            } else {
                // On a completed page, the targets and diamond stay hidden and the closing text is
                // shown instead.
                targetDiamond[0].Show = false;
                DragDiamond.Show = false;
                SetTrayText("Section6.Page2.Line2");
            }
        } else {
            // Stops the molecule seeking and restores its force before ligands are re-enabled, so
            // it does not keep chasing a stale target.
            HighlightPool.HideAll();
            if (m1 != null) {
                m1.sBehavior.SeekOff();
                m1.sBehavior.maxForce = resetForce;
            }
            SimulationManager.spaceContainer.EnableAllLigandsOnMembrane(SimulationManager.spaceContainer.membranes[1]);
            tutTimer.stop();
            TopWindow.OnUpdateEvent -= UpdateZoom;
        }
    }

    /// <summary>
    /// While the camera is moving, the same screen point maps to a new scene point, so the seek
    /// target is recomputed each update.
    /// </summary>
    private void UpdateZoom() {
        if (CameraController.isMoving){
            setSTMposition(DragDiamond, m1);
        }
    }

    private void SimSetup() {
        SimulationManager.singleton.ResetSTScene();
        // Spawns three Ach at the first spawn point of region 0; their Count then decides which
        // one is followed.
        SimulationManager.singleton.Spawn(3, ParticleFactory.ParticleEnum.Ach, SimulationManager.spaceContainer.regions[0], SimulationManager.spaceContainer.regions[0].spawnPoints[0]);
        SimulationManager.singleton.AfterSpawnEventEnum += AfterAchSpawn;
    }

    private void AfterAchSpawn(ParticleFactory.ParticleEnum type) {
        Debug.Log("afterspawn event");
        // The handler runs after every spawn but acts only when the count reaches 3. For example,
        // at counts 1 and 2 nothing happens; at 3 it takes index 2 and unsubscribes.
        if (type == ParticleFactory.ParticleEnum.Ach && SimulationManager.spaceContainer.regions[0].particlesEnum[ParticleFactory.ParticleEnum.Ach].Count == 3) {
            m1 = SimulationManager.spaceContainer.regions[0].particlesEnum[ParticleFactory.ParticleEnum.Ach][2];
            Seek(m1);
            SimulationManager.singleton.AfterSpawnEventEnum -= AfterAchSpawn;
        }
    }

    /// <summary>
    /// If all three Ach exist, steers the third one; otherwise it spawns them again through
    /// SimSetup.
    /// </summary>
    private void RetrySeek() {
        int num = SimulationManager.spaceContainer.regions[0].particlesEnum[ParticleFactory.ParticleEnum.Ach].Count;
        Debug.Log("ACH SPAWNED: " + num);
        if (num == 3) {
            m1 = SimulationManager.spaceContainer.regions[0].particlesEnum[ParticleFactory.ParticleEnum.Ach][2];
            Seek(m1);
        } else {
            SimSetup();
        }
    }

    /// <summary>
    /// Acts only when m1 reads as null. For example, the first such drop lowers AchLeft from 3 to
    /// 2, swaps target 1 for target 2, and moves detection from slot 10 to slot 12.
    /// </summary>
    bool ValidateDrag(object sender) {
        cuiWindow targetWindow = ((WindowDragNDrop)sender).TargetWindow;
        if(m1 == null) {
            DragAnchor.Target = targetWindow;
            AchLeft--;
            if(AchLeft == 2) {
                targetDiamond[0].Show = false;
                target = targetDiamond[1];
                targetDiamond[1].Show = true;
                SimulationManager.spaceContainer.membranes[1].transportersInPositions[10].GetComponent<AchEsterase>().detectLigands = false;
                SimulationManager.spaceContainer.membranes[1].transportersInPositions[12].GetComponent<AchEsterase>().detectLigands = true;
                TextTray.Show = false;
            }
            if(AchLeft == 1) {
                targetDiamond[1].Show = false;
                target = targetDiamond[2];
                targetDiamond[2].Show = true;
                SimulationManager.spaceContainer.membranes[1].transportersInPositions[12].GetComponent<AchEsterase>().detectLigands = false;
                SimulationManager.spaceContainer.membranes[1].transportersInPositions[7].GetComponent<AchEsterase>().detectLigands = true;
                TextTray.Show = false;
            }
            // Final drop: marks completion, fires the correct or incorrect event by the same test
            // as OnShow, and hides the diamond and last target.
            if(AchLeft == 0) {
                if(!Completed) {
                    Completed = true;
                }
                SetTrayText("Section6.Page2.Line2");
                if (predictionDataPath.get<GuideChoiceData>().CurrentText.Count > 0 && predictionDataPath.get<GuideChoiceData>().CurrentText[0] == "1") {//correct
                    OnCorrectPrediction.fire(this);
                } else {//incorrect
                    OnIncorrectPrediction.fire(this);
                }

                TextTray.Show = true;
                FollowDiamond = false;
                targetDiamond[2].Show = false;
                DragDiamond.Show = false;
                SimulationManager.spaceContainer.membranes[1].transportersInPositions[7].GetComponent<AchEsterase>().detectLigands = false;
            }
            Debug.Log("TextTray.Show= "+TextTray.Show);
            return true;
        }
        return true;
    }

    void OnStartDrag(object sender) {
        DragAnchor.Target = null;
    }

    /// <summary>
    /// Every move retargets the molecule. If m1 reads as null during the drag, the step is handled
    /// as a drop by calling ValidateDrag and OnStopDrag.
    /// </summary>
    void OnUpdateDrag(object sender) {
        cuiWindow targetWindow = ((WindowDragNDrop)sender).TargetWindow;
        setSTMposition(targetWindow, m1);
        if(m1 == null) {
            ValidateDrag(sender);
            OnStopDrag(sender);
        }
    }

    /// <summary>
    /// Takes the window's centre in screen pixels, casts a ray from the membrane camera through it,
    /// and uses the hit on the z = 0 plane as the seek target.
    /// </summary>
    void setSTMposition(cuiWindow win, STMolecule m) {
        // Centre point: for example, ScreenPos (100, 50) with Size (40, 20) gives (120, 60).
        Vector2i pos = win.ScreenPos + win.Size / 2;
        Vector2 vec2 = ConvertCastleV2iToV2(pos);
        if(dragCam == null) {
            List<Camera> cameras = new List<Camera>(Camera.allCameras);
            dragCam = cameras.Find(x => x.name == MembraneCameraPath.getWindow<cuiCameraWindow>().CameraName);
        }
        Ray ray = dragCam.ScreenPointToRay(new Vector3(vec2.x, vec2.y, 0));
        Plane plane = new Plane(new Vector3(0, 0, 1), new Vector3(0, 0, 0));
        float dist;
        // dist is how far along the ray it meets the z = 0 plane, and GetPoint turns that distance
        // into the scene position.
        plane.Raycast(ray, out dist);
        Vector3 loc = ray.GetPoint(dist);
        if (m != null) {
            m.sBehavior.targetPos = loc;
        }
    }

    /// <summary>
    /// Picks the next molecule at index AchLeft - 1, but only while its count equals AchLeft. For
    /// example, after the first drop, AchLeft 2 with two Ach left selects index 1.
    /// </summary>
    void OnStopDrag(object sender) {
        m1.sBehavior.SeekOff();
        m1.sBehavior.maxForce = resetForce;
        if (AchLeft > 0 && SimulationManager.spaceContainer.regions[0].particlesEnum[ParticleFactory.ParticleEnum.Ach].Count == AchLeft) {
            m1 = SimulationManager.spaceContainer.regions[0].particlesEnum[ParticleFactory.ParticleEnum.Ach][AchLeft - 1];
            Seek(m1);
        }
    }

    /// <summary>
    /// Saves maxForce before raising it by 2.5, for example 4 becomes 10, so the saved value can be
    /// put back later.
    /// </summary>
    void Seek(STMolecule m) {
        resetForce = m.sBehavior.maxForce;
        setSTMposition(DragDiamond, m1);
        m.sBehavior.SeekOn();
        m.sBehavior.maxForce *= 2.5f;
    }

    /// <summary>
    /// Castle counts y from the top and Unity from the bottom, so y is flipped. For example, with a
    /// height of 1080, y 60 becomes 1020.
    /// </summary>
    Vector2 ConvertCastleV2iToV2(Vector2i v2i) {
        return new Vector2(v2i.x, Screen.height - v2i.y);
    }
}
