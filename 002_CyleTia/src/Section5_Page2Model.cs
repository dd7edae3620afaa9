/*
 * Runs a page where the learner presses a button to force open every VGNa transporter on membrane
 * 1. Before the press, the scene holds Ach particles with all ligands enabled on membrane 1, and
 * an arrow points at the button. The press hides the button and arrow, zooms closer, spawns ten Ca
 * particles, forces the VGNa transporters open, completes the page and hooks OnActivateVG so
 * membrane 1 charge rises every update. clickedVGNa remembers the press, so showing the page again
 * replays it. Hiding the page unhooks the charge handler and releases the forced opening.
 */
using UnityEngine;
using System.Xml.Serialization;
using Castle;
using Castle.Generics;
using Castle.Utilities;

public class Section5_Page2Model : SimPage {
    cuiButton VGNaButton;
    cuiWindow VGNaArrow;
    cuiWindow MPMeter;

    /// <summary>
    /// Fired alongside the matching tray text so other code can react to each line. XmlIgnore keeps
    /// these events out of XML serialization.
    /// </summary>
    [XmlIgnore]
    public ObservableEvent OnShowText_Line1 = new ObservableEvent();
    [XmlIgnore]
    public ObservableEvent OnShowText_Line2 = new ObservableEvent();

    /// <summary>
    /// True once the button has been pressed. Reset clears it, and OnShow uses it to replay the
    /// press.
    /// </summary>
    bool clickedVGNa;

    public Section5_Page2Model(){

    }
    /// <summary>
    /// The UI lookup waits for doneLoading and runs after the base class has finished its own
    /// loading.
    /// </summary>
    protected override void doneLoading() {
        base.doneLoading();
        loadUI();
    }

    void loadUI() {
        VGNaButton = TopWindow.getWindowByName("VGNaButton") as cuiButton;
        // The as-cast yields null if the named window is not a cuiButton, and this line would then
        // throw.
        VGNaButton.onClickDelegate += VGNa;
        VGNaArrow = TopWindow.getWindowByName("VGNaArrow");
        MPMeter = TopWindow.getWindowByName("MPMeter");
    }

    protected override void OnPause(cuiButton sender)
    {
        base.OnPause(sender);
    }

    protected override void OnUIReset(cuiButton sender)
    {
        base.OnUIReset(sender);
        MPMeter.Show = false;
        VGNaButton.Show = true;
        SetTrayText("Section5.Page2.Line1");
        OnShowText_Line1.fire();
        VGNaArrow.Show = true;
        CameraController.ZoomToPosition(new Vector3(-3.506155f, -12.83162f, -12), 30);
        clickedVGNa = false;
        SimulationManager.singleton.ResetSTScene();
        SimulationManager.singleton.Spawn(8, ParticleFactory.ParticleEnum.Ach, SimulationManager.spaceContainer.regions[0], SimulationManager.spaceContainer.regions[0].spawnPoints[0]);
        SimulationManager.singleton.Spawn(8, ParticleFactory.ParticleEnum.Ach, SimulationManager.spaceContainer.regions[0], SimulationManager.spaceContainer.regions[0].spawnPoints[1]);
        SimulationManager.singleton.Spawn(8, ParticleFactory.ParticleEnum.Ach, SimulationManager.spaceContainer.regions[0], SimulationManager.spaceContainer.regions[0].spawnPoints[2]);
        EnableLigandChannels(true);
        // Reset stops the per-update charge increase that VGNa started.
        TopWindow.OnUpdateEvent -= OnActivateVG;
    }

    /// <summary>
    /// The argument is ignored, so every call enables all ligands on membrane 1.
    /// </summary>
    void EnableLigandChannels(bool enable) {
        SimulationManager.spaceContainer.EnableAllLigandsOnMembrane(SimulationManager.spaceContainer.membranes[1]);
    }

    protected override void OnShow(cuiWindow sender, bool show)
    {
        base.OnShow(sender, show);
        if (show) {
            CameraController.ZoomToPosition(new Vector3(-3.506155f, -12.83162f, -12), 30);
            // The scene is rebuilt only when it is not already loaded; otherwise the existing
            // particles and channel state are kept.
            if (!SimulationManager.singleton.STSceneLoaded) {
                SimulationManager.singleton.ResetSTScene();
                // Ach is topped up only when region 0 holds fewer than eight after the reset, in
                // which case 24 are added; at eight or more nothing is spawned.
                if (SimulationManager.spaceContainer.regions[0].getParticleCount(ParticleFactory.ParticleEnum.Ach) < 8) {
                    SimulationManager.singleton.Spawn(8, ParticleFactory.ParticleEnum.Ach, SimulationManager.spaceContainer.regions[0], SimulationManager.spaceContainer.regions[0].spawnPoints[0]);
                    SimulationManager.singleton.Spawn(8, ParticleFactory.ParticleEnum.Ach, SimulationManager.spaceContainer.regions[0], SimulationManager.spaceContainer.regions[0].spawnPoints[1]);
                    SimulationManager.singleton.Spawn(8, ParticleFactory.ParticleEnum.Ach, SimulationManager.spaceContainer.regions[0], SimulationManager.spaceContainer.regions[0].spawnPoints[2]);
                }
                EnableLigandChannels(true);
            }
            // Replaying the press on return hooks OnActivateVG again and repeats the Ca spawn; the
            // earlier hook was removed when the page hid.
            if (clickedVGNa) VGNa(VGNaButton);
        }
        else {
            HighlightPool.HideAll();
            TopWindow.OnUpdateEvent -= OnActivateVG;
            // The guard avoids indexing membranes[1] when the container or its list is missing or
            // holds fewer than two membranes.
            if(SimulationManager.spaceContainer != null && SimulationManager.spaceContainer.membranes != null && SimulationManager.spaceContainer.membranes.Count > 1)
                SimulationManager.spaceContainer.DisableForceOpenAllVGNaOnMembrane(SimulationManager.spaceContainer.membranes[1]);
        }
    }

    void VGNa(cuiButton sender) {
        VGNaButton.Show = false;
        clickedVGNa = true;
        VGNaArrow.Show = false;
        // No zoom duration is passed here, unlike the 30 used by the other zoom calls.
        CameraController.ZoomToPosition(new Vector3(-8.7f, -12.92f, -5.57f));
        SetTrayText("Section5.Page2.Line2");
        OnShowText_Line2.fire();
        TopWindow.OnUpdateEvent += OnActivateVG;
        // Ten Ca particles appear at a fixed point in region 0 each time VGNa runs, replays
        // included.
        SimulationManager.singleton.Spawn(10, ParticleFactory.ParticleEnum.Ca, SimulationManager.spaceContainer.regions[0], new Vector3(-12.8f, -9.5f, 0f));
        SimulationManager.spaceContainer.ForceOpenAllVGNaOnMembrane(SimulationManager.spaceContainer.membranes[1]);
        Completed = true;
    }

    /// <summary>
    /// Adds 100 to membrane 1 charge each update, but only when there are at least two membranes.
    /// </summary>
    void OnActivateVG() {
        if (active && SimulationManager.spaceContainer != null && SimulationManager.spaceContainer.membranes.Count > 1)
            SimulationManager.spaceContainer.membranes[1].charge += 100;
    }
}
