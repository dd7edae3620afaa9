/*
 * Runs a guided page that steps the synapse simulation through a fixed chain of events after the
 * user presses the action-potential button. Showing the page resets the scene. The button then
 * slows time, swaps the per-update charge handler and waits for a calcium channel to open. Each
 * stage handler unsubscribes itself, shows the next entry of PageArrows and subscribes the next
 * stage: calcium opening, vesicle SNARE binding, vesicle fusion, ligand binding, then sodium
 * transport, after which the page is marked completed. Two timers hide the first two arrows after
 * a delay, and end restores normal time.
 */
using Castle;
using Castle.Generics;
using Castle.Units;
using Castle.Utilities;
using UnityEngine;
public class Section7_Page4_5Model : SimPage {
    private cuiButton ActPotButton;
    private cuiWindow[] PageArrows;
    private cuiButton resetButton;
    public Section7_Page4_5Model()
        : base() {
    }
    /// <summary>
    /// Restores time scale 1, because ActPot sets 0.65 and that rate would otherwise still be in
    /// effect after leaving the page.
    /// </summary>
    public override void end() {
        base.end();
        SimulationManager.singleton.SetTimeScale(1);
    }
    protected override void doneLoading() {
        base.doneLoading();
        loadUI();
    }
    void loadUI() {
        // The null check makes the lookups run only once, so a repeated doneLoading keeps the
        // existing windows, subscriptions and timers. PageArrows indices 0 to 4 are shown in that
        // order by the stage handlers below, one per stage.
        if (PageArrows == null) {

            PageArrows = new cuiWindow[5];
            PageArrows[0] = TopWindow.getWindowByName("CaArrow");
            PageArrows[1] = TopWindow.getWindowByName("SNAREArrow");
            PageArrows[2] = TopWindow.getWindowByName("AchArrow");
            PageArrows[3] = TopWindow.getWindowByName("BindArrow");
            PageArrows[4] = TopWindow.getWindowByName("NaArrow");
            ActPotButton = (cuiButton)TopWindow.getWindowByName("ActPotButton");
            // Removing before adding leaves exactly one subscription, so one click never runs
            // ActPot twice.
            ActPotButton.onClickDelegate -= ActPot;
            ActPotButton.onClickDelegate += ActPot;
            resetButton = (cuiButton)TopWindow.getWindowByName("Reset.cuiButton");
            resetButton.onClickDelegate -= this.OnUIReset;
            resetButton.onClickDelegate += this.OnUIReset;
            // Each timer is started by its stage handler and then calls its hide method after the
            // given delay, 2.0 for the calcium arrow and 3.0 for the SNARE arrow.
            caArrowTimer = new SimpleMainThreadTimer(2.0f, HideCaArrow);
            snareArrowTimer = new SimpleMainThreadTimer(3.0f, HideSnareArrow);
        }
    }
    /// <summary>
    /// Puts the page back into its pre-click state: arrows hidden, button and text visible, normal
    /// time, a reset scene and every vesicle moved back to the membrane.
    /// </summary>
    protected override void OnUIReset(cuiButton sender) {
        base.OnUIReset(sender);
        for (int z = 0; z < PageArrows.Length; z++) {
            PageArrows[z].Show = false;
        }
        ActPotButton.Show = true;
        TitleArea.Show = true;
        TextTray.Show = true;
        CameraController.ZoomToPosition(new Vector3(0f, 0.8f, -18f), 30.0f);
        SimulationManager.singleton.SetTimeScale(1);
        SimulationManager.singleton.ResetSTScene_NeuronStim();
        for (int i = 0; i < SimulationManager.spaceContainer.vesicles.Count; i++) {
            SimulationManager.spaceContainer.vesicles[i].MoveToMembrane();
        }

        // Puts offset back on the per-update event and removes OnAP, so membrane 0's charge falls
        // by 100 per update instead of rising. The -= before += stops a double subscription, which
        // would subtract 200 per update.
        TopWindow.WindowManager.OnUpdate -= offset;
        TopWindow.WindowManager.OnUpdate += offset;
        TopWindow.WindowManager.OnUpdate -= OnAP;

        // Undoes changes from a previous run: SNAREs and membrane 1 ligands are enabled again, and
        // the Ca ATPase pull on membrane 0 that ListenForFusion switches on is switched off.
        SimulationManager.spaceContainer.EnableAllSnares();
        SimulationManager.spaceContainer.EnableAllLigandsOnMembrane(SimulationManager.spaceContainer.membranes[1]);
        SimulationManager.spaceContainer.DisablePullOnAllCaATPaseOnMembrane(SimulationManager.spaceContainer.membranes[0]);

        HighlightPool.HighlightWindow(ActPotButton, ActPotButton.Show);
    }
    protected override void OnShow(cuiWindow sender, bool show) {
        if (show) {
            CaseEnvironmentController.otherSingleton.cameraAnimator.Play("Base Layer.SynapticCleftToExciatory_P3");
            this.OnUIReset(null);
        }
        else {
            // On hide, the bind listeners on positions 9 and 11 are removed and then added back
            // once each. ListenForBind does nothing unless active is set. The sodium listeners on
            // 6, 8, 9 and 11 are removed, so an unfinished chain cannot reach the final stage
            // later.
            HighlightPool.HideAll();
            TopWindow.WindowManager.OnUpdate -= OnAP;
            SimulationManager.spaceContainer.membranes[0].transportersInPositions[12].GetComponent<STCaVGChannel>().OnOpenEvent -= ListenForCaOpen;
            SimulationManager.spaceContainer.membranes[1].transportersInPositions[9].GetComponent<STNaLigandChannel>().BindLigandEvent -= ListenForBind;
            SimulationManager.spaceContainer.membranes[1].transportersInPositions[11].GetComponent<STNaLigandChannel>().BindLigandEvent -= ListenForBind;

            SimulationManager.spaceContainer.membranes[1].transportersInPositions[9].GetComponent<STNaLigandChannel>().BindLigandEvent += ListenForBind;
            SimulationManager.spaceContainer.membranes[1].transportersInPositions[11].GetComponent<STNaLigandChannel>().BindLigandEvent += ListenForBind;

            SimulationManager.spaceContainer.membranes[1].transportersInPositions[11].GetComponent<STNaLigandChannel>().StartTransportEvent -= ListenForNa;
            SimulationManager.spaceContainer.membranes[1].transportersInPositions[6].GetComponent<STNaLigandChannel>().StartTransportEvent -= ListenForNa;
            SimulationManager.spaceContainer.membranes[1].transportersInPositions[8].GetComponent<STNaLigandChannel>().StartTransportEvent -= ListenForNa;
            SimulationManager.spaceContainer.membranes[1].transportersInPositions[9].GetComponent<STNaLigandChannel>().StartTransportEvent -= ListenForNa;
        }
    }
    /// <summary>
    /// Starts a run. Swapping offset for OnAP turns the per-update change on membrane 0 from -100
    /// to +100, so after 30 updates the charge is 3000 higher than at the click. The calcium
    /// channel at position 12 of membrane 0 is then hooked as the first stage.
    /// </summary>
    void ActPot(cuiButton sender) {
        SimulationManager.singleton.SetTimeScale(0.65f);
        HighlightPool.HighlightWindow(ActPotButton, false);
        ActPotButton.Show = false;
        TitleArea.Show = false;
        TextTray.Show = false;
        ListenCaOpen = true;
        TopWindow.WindowManager.OnUpdate -= OnAP;
        TopWindow.WindowManager.OnUpdate += OnAP;
        TopWindow.WindowManager.OnUpdate -= offset;
        SimulationManager.spaceContainer.membranes[0].transportersInPositions[12].GetComponent<STCaVGChannel>().OnOpenEvent += ListenForCaOpen;
    }
    bool ListenCaOpen;
    /// <summary>
    /// First stage: it unsubscribes, so later openings of the same channel are ignored. It shows
    /// the calcium arrow until caArrowTimer fires, then waits for the vSNARE of vesicle 0 to bind.
    /// </summary>
    void ListenForCaOpen() {
        if (active) {
            SimulationManager.spaceContainer.membranes[0].transportersInPositions[12].GetComponent<STCaVGChannel>().OnOpenEvent -= ListenForCaOpen;
            ListenCaOpen = false;
            ListenSNARE = true;
            PageArrows[0].Show = true;
            caArrowTimer.start();
            SimulationManager.spaceContainer.vesicles[0].vSNARE_BComp.OnBindEvent += ListenForSNAREActive;
        }
    }
    SimpleMainThreadTimer caArrowTimer;
    /// <summary>
    /// The timer can fire after the page has been left, so the arrow is touched only while the page
    /// is active and TopWindow still exists.
    /// </summary>
    public void HideCaArrow() {
        Debug.Log("HideCaArrow");
        if (active && TopWindow != null) {
            PageArrows[0].Show = false;
        }
    }
    bool ListenSNARE;
    /// <summary>
    /// Second stage: it shows the SNARE arrow with its 3.0 hide timer and moves the listener from
    /// the SNARE bind event to vesicle 0's fusion event.
    /// </summary>
    void ListenForSNAREActive() {
        if (active) {
            ListenSNARE = false;
            ListenFusion = true;
            PageArrows[1].Show = true;
            snareArrowTimer.start();
            SimulationManager.spaceContainer.vesicles[0].vSNARE_BComp.OnBindEvent -= ListenForSNAREActive;
            SimulationManager.spaceContainer.vesicles[0].OnFuseEvent += ListenForFusion;
        }
    }
    SimpleMainThreadTimer snareArrowTimer;
    void HideSnareArrow() {
        Debug.Log("HideSnareArrow");
        if (active && TopWindow != null) {
            PageArrows[1].Show = false;
        }
    }
    bool ListenFusion;
    /// <summary>
    /// Third stage: arrow 2 stays visible until ListenForBind hides it. The -= before += keeps one
    /// bind subscription even when the hide path of OnShow has already added one. The Ca ATPase
    /// pull enabled here is switched off again by OnUIReset.
    /// </summary>
    void ListenForFusion() {
        if (active) {
            ListenFusion = false;
            ListenBind = true;
            PageArrows[2].Show = true;
            SimulationManager.spaceContainer.vesicles[0].OnFuseEvent -= ListenForFusion;
            SimulationManager.spaceContainer.membranes[1].transportersInPositions[9].GetComponent<STNaLigandChannel>().BindLigandEvent -= ListenForBind;
            SimulationManager.spaceContainer.membranes[1].transportersInPositions[11].GetComponent<STNaLigandChannel>().BindLigandEvent -= ListenForBind;

            SimulationManager.spaceContainer.membranes[1].transportersInPositions[9].GetComponent<STNaLigandChannel>().BindLigandEvent += ListenForBind;
            SimulationManager.spaceContainer.membranes[1].transportersInPositions[11].GetComponent<STNaLigandChannel>().BindLigandEvent += ListenForBind;
            SimulationManager.spaceContainer.EnablePullOnAllCaATPaseOnMembrane(SimulationManager.spaceContainer.membranes[0]);
        }
    }
    bool ListenBind;
    /// <summary>
    /// Fourth stage, fired by a ligand binding at either position 9 or 11. Both are unhooked, so a
    /// second binding does not run it again. Arrow 3 replaces arrow 2, and the stage listens for
    /// transport on four channels.
    /// </summary>
    void ListenForBind(STTransporter trans, GameObject obj) {

        if (active) {
            SimulationManager.spaceContainer.membranes[1].transportersInPositions[9].GetComponent<STNaLigandChannel>().BindLigandEvent -= ListenForBind;
            SimulationManager.spaceContainer.membranes[1].transportersInPositions[11].GetComponent<STNaLigandChannel>().BindLigandEvent -= ListenForBind;
            ListenBind = false;
            ListenNa = true;
            PageArrows[2].Show = false;
            PageArrows[3].Show = true;

            SimulationManager.spaceContainer.membranes[1].transportersInPositions[11].GetComponent<STNaLigandChannel>().StartTransportEvent += ListenForNa;
            SimulationManager.spaceContainer.membranes[1].transportersInPositions[6].GetComponent<STNaLigandChannel>().StartTransportEvent += ListenForNa;
            SimulationManager.spaceContainer.membranes[1].transportersInPositions[8].GetComponent<STNaLigandChannel>().StartTransportEvent += ListenForNa;
            SimulationManager.spaceContainer.membranes[1].transportersInPositions[9].GetComponent<STNaLigandChannel>().StartTransportEvent += ListenForNa;
        }
    }
    bool ListenNa;
    /// <summary>
    /// Final stage: the first transport start on any of the four channels unhooks all of them,
    /// shows arrow 4 and completes the page.
    /// </summary>
    void ListenForNa(STTransporter trans) {
        if (active) {
            SimulationManager.spaceContainer.membranes[1].transportersInPositions[11].GetComponent<STNaLigandChannel>().StartTransportEvent -= ListenForNa;
            SimulationManager.spaceContainer.membranes[1].transportersInPositions[6].GetComponent<STNaLigandChannel>().StartTransportEvent -= ListenForNa;
            SimulationManager.spaceContainer.membranes[1].transportersInPositions[8].GetComponent<STNaLigandChannel>().StartTransportEvent -= ListenForNa;
            SimulationManager.spaceContainer.membranes[1].transportersInPositions[9].GetComponent<STNaLigandChannel>().StartTransportEvent -= ListenForNa;
            ListenNa = false;
            ListenMP = true;
            PageArrows[4].Show = true;
            ListenForMP();
        }
    }
    bool ListenMP;
    void ListenForMP() {
        ListenMP = false;
        // The body runs only on the first completion. Later runs after a reset find Completed
        // already true.
        if (!Completed) {
            Completed = true;
            resetButton.Show = true;
        }
    }
    /// <summary>
    /// Per-update handler installed by ActPot; it raises membrane 0's charge by 100 on each update
    /// while the page is active.
    /// </summary>
    void OnAP() {
        if (active) {
            SimulationManager.spaceContainer.membranes[0].charge += 100;
        }
    }
    /// <summary>
    /// Per-update handler installed by OnUIReset; it lowers membrane 0's charge by 100 on each
    /// update while the page is active.
    /// </summary>
    void offset() {
        if (active) {
            SimulationManager.spaceContainer.membranes[0].charge -= 100;
        }
    }
}
