/*
 * Models a ligand-gated channel that also has a toxin-blocking site, each with one slot. While the
 * simulation runs, Update steps the steering collider and ProcessGate, which pulls the nearest
 * GABA molecule toward the ligand detector. DetectLigand and DetectToxin, hooked to
 * DetectMoleculesEvent, bind molecules that reach their detectors. Once every ligand slot is
 * filled and no toxin is bound, OpenClose opens the channel, and OnOpen hooks DetectIons to pass
 * one firstSolute molecule. After bondLength seconds RemoveLigands frees the ligand, and the
 * channel closes again. Each handler swaps itself in and out of DetectMoleculesEvent, so the set
 * of subscribed handlers acts as the gate's state.
 */
using UnityEngine;
using System.Collections.Generic;
using Behaviors.Steering;


public class STClLigandChannel : STChannel, STLigandGatedInterface, STBlockingToxinInterface {
    

	/// <summary>
	/// Handlers return the molecule they chose to pull, or null. With several subscribers, the
	/// event call yields only the last handler's result.
	/// </summary>
	public delegate STMolecule PullNearestLigandDelegate(ParticleFactory.ParticleEnum solute, Region region, GameObject go, List <SteeringCollider> hits);
	public event PullNearestLigandDelegate PullNearestLigandEvent;
	
    private bool _pullLigands = false;
    public bool pullLigands {
        get {
            return _pullLigands;
        }
        set {
            // Acts only on a change of value. Setting true twice adds PullNearestParticle once,
            // and setting false removes it once, so repeated assignments never stack handlers.
            if (value && _pullLigands != value) {
                PullNearestLigandEvent += new PullNearestLigandDelegate(PullNearestParticle);
            }
            else if (!value && _pullLigands != value) {
                PullNearestLigandEvent -= PullNearestParticle;
            }
            _pullLigands = value;
        }
    }

    #region LigandGatedInterface Properties
    public int bindingSlots
    { get; set; }

    public int openSlots
    { get; set; }

    public STMolecule[] bonded
    { get; set; }

    public float bondedTimer
    { get; set; }

    public float bondLength
    { get; set; }

    public Transform[] ligandDetectors
    { get; set; }
    #endregion LigandGatedInterface Properties

    #region BlockingToxinInterface Properties
    public int toxinBindingSlots
    { get; set; }

    public int toxinOpenSlots
    { get; set; }

    public STMolecule[] toxinsBonded
    { get; set; }

    public float toxinBondedTimer
    { get; set; }

    public float toxinBondLength
    { get; set; }

    public Transform[] toxinDetectors
    { get; set; }

    public bool blocked {get; set;}
    #endregion BlockingToxinInterface Properties

    //Laoding a particle
    public STMolecule ligandAttractee1 = null;
    /// <summary>
    /// slots, emptySlots and bonds mirror bindingSlots, openSlots and bonded as public fields.
    /// ProcessGate refreshes emptySlots and bonds each frame, while slots is set only in
    /// ActivateGate. bonds refers to the same array as bonded, not a copy.
    /// </summary>
    public  int slots = 0;
    public int emptySlots = 0;
	public STMolecule[] bonds = null;

    /// <summary>
    /// Radius of the OverlapSphere that ProcessGate uses to find GABA to pull, far wider than the
    /// 0.25 used at the detectors.
    /// </summary>
    float ligandDetectionRadius = 10;

    #region BasicMethods
    /// <summary>
    /// Setting pullLigands here subscribes PullNearestParticle, so ProcessGate can start pulling
    /// GABA on its first frame.
    /// </summary>
    protected override void Awake() {
        base.Awake();
        InitializeBlockingInterface();
        ActivateGate();
        EndTransportEvent += EndPass;
        pullLigands = true;
    }
	// Use this for initialization
	protected override void Start () {
        base.Start();
        soluteDetectors = new Transform[1] { transform.FindChild("firstSoluteDetector0") };

        //Bounding Box
        steeringCollider = new SteeringCollider(name, this);
        animationScript = GetComponent<transportControlScript>();
        // Calling these a second time rebuilds both slot arrays and resets openSlots,
        // toxinOpenSlots and blocked to their starting values.
        InitializeBlockingInterface();
        ActivateGate();
        DetectMoleculesEvent += DetectLigand;
        DetectMoleculesEvent += DetectToxin;
	}
	
	// Update is called once per frame
	protected override void Update () {
        if (!SimulationManager.singleton.paused && !SimulationManager.singleton.softPause) {
            steeringCollider.Process();
            ProcessGate();
            base.Update();
        }
	}
    #endregion BasicMethods

    #region Membrane Protein Implementation
    /// <summary>
    /// Passes at most one molecule per call. It takes the first firstSolute hit that is in the
    /// outside region, is not ignored and is not already under the detector. DetectIons then
    /// unhooks itself until OnOpen subscribes it again. Attractee checks run on both the
    /// early-return and the fall-through path.
    /// </summary>
    public override void DetectIons() {
        base.DetectIons();
        for (int i = 0; i < soluteDetectors.Length; i++) {
            hits = ColliderRegionManager.singelton.OverlapSphere(soluteDetectors[i].GetComponent<SteeringColliderGizmo>().collider, 0.25f);
            for (int j = 0; j < hits.Count; j++) {
                m = hits[j].owner.GetComponent<STMolecule>();
                if (m != null && m.type == firstSolute && membrane.outsideRegion.ContainsParticle(m) &&
                    ignoreMolecules.Exists(iM => iM.molecule == m) == false &&
                    m.transform.parent != soluteDetectors[i]) {
                    PassMolecule(m);
                    DetectMoleculesEvent -= DetectIons;
                    CheckAttractees();
                    return;
                }
            }
        }

        CheckAttractees();

    }

    /// <summary>
    /// Gives up on firstAttractee and, only while open, re-adds PullNearestParticle so a new
    /// molecule is chosen. After more than 7 seconds since pullTimer, the molecule is also ignored
    /// for 5 seconds so it is not picked again at once. If it has left the outside region, it is
    /// dropped without an ignore entry. If it is still outside but no longer under the pool, only
    /// the handler is re-added.
    /// </summary>
    private void CheckAttractees() {
        if (firstAttractee != null) {
            if (Time.timeSinceLevelLoad - pullTimer > 7.0f) {
                ignoreMolecules.Add(new MoleculeInterationObject.ignoreMolecule(firstAttractee, Time.timeSinceLevelLoad, 5.0f));
                firstAttractee.sBehavior.SeekOff();
                firstAttractee.sBehavior.target = null;
                firstAttractee.beingPulled = false;
                firstAttractee = null;

                if (open) {
                    PullNearestParticleEvent += PullNearestParticle;
                }
            }
            else if (!membrane.outsideRegion.ContainsParticle(firstAttractee)) {
                firstAttractee.sBehavior.SeekOff();
                firstAttractee.sBehavior.target = null;
                firstAttractee.beingPulled = false;
                firstAttractee = null;

                if (open) {
                    PullNearestParticleEvent += PullNearestParticle;
                }
            }
            else if (firstAttractee.transf.parent != pool.transform && open) {
                PullNearestParticleEvent += PullNearestParticle;
            }
        }
    }

    /// <summary>
    /// Returns each molecule under a solute detector to the pool with steering on and transports
    /// it, then resets the left animation before base.EndPass.
    /// </summary>
    protected override void EndPass(STTransporter transporter) {
        for (int i = 0; i < soluteDetectors.Length; i++) {
            for (int j = 0; j < soluteDetectors[i].transform.childCount; j++) {
                m = soluteDetectors[i].transform.GetChild(j).GetComponent<STMolecule>();
                if (m != null) {
                    m.transform.parent = pool.transform;
                    m.useSteering = true;
                    Transport(m);
                }
            }

            animationScript.setupLeft = true;
        }
        
        base.EndPass();
    }

    
    /// <summary>
    /// Opens only when every ligand slot is bound and no toxin blocks, and closes whenever a slot
    /// is free. With one slot, binding GABA takes openSlots from 1 to 0 and opens the channel, and
    /// releasing it restores 1 and closes it. A toxin bound while the channel is open does not
    /// close it here; blocked only prevents a later opening.
    /// </summary>
    protected override void OpenClose() {

        if (openSlots != 0 && open) {
            open = false;
            OnCloseEvent += OnClose;
        }
        else if (!blocked && openSlots == 0 && !open) {
            open = true;
            OnOpenEvent += OnOpen;
        }
    }

    #region BasicChannelProteins
    protected override void OnOpen() {
        base.OnOpen();
        animationScript.setupLeft = true;
        PullOutside();

        DetectMoleculesEvent += DetectIons;
        colorController.LigandChannelActivate();
    }

    protected override void OnClose() {
        base.OnClose();
        animationScript.setupLeft = true;
        colorController.LigandChannelDeactivate();
    }
    #endregion BasicChannelProteins
    #endregion Membrane Protein Implementation

    #region Transportable Membrane Protein Implementation
    /// <summary>
    /// Parks the molecule under detector 0, so EndPass later finds it as that detector's child, and
    /// starts the left animation.
    /// </summary>
    protected override void PassMolecule(STMolecule temp) {
        base.PassMolecule(temp);
        temp.transform.position = soluteDetectors[0].position;
        temp.transform.parent = soluteDetectors[0];

        animationScript.playLeft = true;
    }
    #endregion Transportable Membrane Protein Implementation

    #region LigandGatedInterface Imoplementations
    /// <summary>
    /// openSlots starts equal to bindingSlots, so the channel starts closed. A bound ligand is held
    /// for bondLength, 10 seconds. ProcessGate relies on index 0 being the only detector.
    /// </summary>
    public void ActivateGate() {        
        bindingSlots = 1;
        openSlots = bindingSlots;
        slots = bindingSlots;
        emptySlots = openSlots;
        bonded = new STMolecule[bindingSlots];
        bondLength = 10.0f;
        bonds = bonded;
        ligandDetectors = new Transform[bindingSlots];
        ligandDetectors[0] = transform.FindChild("LigandDetectors0");
    }

    /// <summary>
    /// Asks PullNearestLigandEvent for a GABA molecule only while the animation is idle and nothing
    /// is being pulled. Once one is returned, PullNearestParticle is removed so no second molecule
    /// is requested. CheckLigandAttractees and RemoveLigands add it back.
    /// </summary>
    public void ProcessGate() {
        bonds = bonded;
        emptySlots = openSlots;

        if (PullNearestLigandEvent != null) {
            if (animationScript.currentBaseState.nameHash == transportControlScript.idleState && ligandAttractee1 == null) {
                ligandAttractee1 = PullNearestLigandEvent(ParticleFactory.ParticleEnum.GABA, membrane.outsideRegion, ligandDetectors[0].gameObject, 
                    ColliderRegionManager.singelton.OverlapSphere(steeringCollider, ligandDetectionRadius));
            }
        }
        if (ligandAttractee1 != null) {
            PullNearestLigandEvent -= PullNearestParticle;
        }
    }

    /// <summary>
    /// Binds GABA that touches an empty detector, skipping ignored molecules and any bound in
    /// another slot. On the first call after the slots fill, it swaps itself for RemoveLigands.
    /// While pullLigands is false, it does nothing at all.
    /// </summary>
    public void DetectLigand() {
        if (pullLigands) {
            if (openSlots > 0) {
                for (int i = 0; i < ligandDetectors.Length; i++) {
                    if (bonded[i] == null) {
                        hits = ColliderRegionManager.singelton.OverlapSphere(ligandDetectors[i].GetComponent<SteeringColliderGizmo>().collider, 0.25f);
                        for (int j = 0; j < hits.Count; j++) {
                            m = hits[j].owner as STMolecule;
                            if (m != null && m.type == ParticleFactory.ParticleEnum.GABA && ignoreMolecules.Exists(iM => iM.molecule == m) == false) {
                                bool accept = true;
                                for (int k = 0; k < bonded.Length; k++) {
                                    if (bonded[k] == m) {
                                        accept = false;
                                        break;
                                    }
                                }

                                if (accept) {
                                    AcceptLigand(m, i);
                                }
                            }
                        }
                    }
                }
                CheckLigandAttractees();
            }
            else {
                DetectMoleculesEvent -= DetectLigand;
                DetectMoleculesEvent += RemoveLigands;
            }
        }
    }

    /// <summary>
    /// Drops ligandAttractee1 once it leaves the outside region and re-adds the pull handler while
    /// pulling is enabled. If the molecule is still outside but no longer under the pool, only the
    /// handler is re-added.
    /// </summary>
    private void CheckLigandAttractees() {
        if (ligandAttractee1 != null) {
            if (!membrane.outsideRegion.ContainsParticle(ligandAttractee1)) {
                ligandAttractee1.sBehavior.SeekOff();
                ligandAttractee1.sBehavior.target = null;
                ligandAttractee1.beingPulled = false;
                ligandAttractee1 = null;
                if (_pullLigands) {
                    PullNearestLigandEvent += PullNearestParticle;
                }
            }
            else if (ligandAttractee1.transf.parent != pool.transform && _pullLigands) {
                PullNearestLigandEvent += PullNearestParticle;
            }
        }
    }

    /// <summary>
    /// Binds only into an empty slot. The molecule stops steering, is snapped and parented to its
    /// detector, and any molecule still being pulled is released. The timer is reset on every call
    /// while slot 0 is bound. For example, GABA bound at 20 s sets bondedTimer to 30 s, and a
    /// second GABA in the same scan finds the slot full and only sets it again.
    /// </summary>
    public void AcceptLigand(STMolecule temp, int index) {
        if (bonded[index] == null) {
            temp.sBehavior.SeekOff();
            temp.useSteering = false;
            openSlots--;
            bonded[index] = temp;
            temp.transform.position = ligandDetectors[index].position;
            TriggerBindLigandEvent(temp.gameObject);
            temp.transf.parent = ligandDetectors[index];
            if (ligandAttractee1 != null) {
                ligandAttractee1.beingPulled = false;
                ligandAttractee1.sBehavior.target = null;
                ligandAttractee1.sBehavior.SeekOff();
                ligandAttractee1 = null;
            }
        }

        if (bonded[0] != null) {
            bondedTimer = Time.timeSinceLevelLoad + bondLength;
        }
        else {
            bondedTimer = float.PositiveInfinity;
        }
    }

    /// <summary>
    /// Runs in place of DetectLigand while the slots are full. Once bondedTimer passes, it frees
    /// each ligand to the pool and ignores it for 10 seconds so it is not rebound at once. It then
    /// restores openSlots and swaps DetectLigand back in.
    /// </summary>
    public void RemoveLigands() {
        if (bondedTimer < Time.timeSinceLevelLoad) {
            for (int i = 0; i < bonded.Length; i++) {
                if (bonded[i] != null) {
                    bonded[i].useSteering = true;
                    bonded[i].transf.parent = pool.transform;
                    bonded[i].beingPulled = false;
                    bonded[i].sBehavior.target = null;
                    openSlots++;
                    ignoreMolecules.Add(new MoleculeInterationObject.ignoreMolecule(bonded[i], Time.timeSinceLevelLoad, 10.0f));
                    bonded[i] = null;
                    ligandAttractee1 = null;
                }
            }
            DetectMoleculesEvent += DetectLigand;

            DetectMoleculesEvent -= RemoveLigands;

            if (_pullLigands) {
                PullNearestLigandEvent += PullNearestParticle;
            }
        }
    }

    #endregion LigandGatedInterface Implementations
    #region BlockingToxinInterface Implementations

    /// <summary>
    /// Uses one toxin slot with an infinite bond length. On binding, toxinBondedTimer becomes
    /// infinity, so RemoveToxin's expiry test never passes and the toxin stays bound.
    /// </summary>
    public void InitializeBlockingInterface() {
        toxinBindingSlots = 1;
        toxinOpenSlots = toxinBindingSlots;
        toxinsBonded = new STMolecule[toxinBindingSlots];
        toxinBondedTimer = Time.timeSinceLevelLoad;
        toxinBondLength = float.PositiveInfinity;
        toxinDetectors = new Transform[toxinBindingSlots];
        blocked = false;
        toxinDetectors[0] = transform.FindChild("ExtraCellularToxinDetector0");
    }

    /// <summary>
    /// Binds any DTC molecule that is not ignored and touches an empty toxin detector. When no slot
    /// is open, it swaps itself for RemoveToxin.
    /// </summary>
    public  void DetectToxin() {
            if (toxinOpenSlots > 0) {
                for (int i = 0; i < toxinDetectors.Length; i++) {
                    if (toxinsBonded[i] == null) {
                         hits = ColliderRegionManager.singelton.OverlapSphere(toxinDetectors[i].GetComponent<SteeringColliderGizmo>().collider, 0.25f);
                         for (int j = 0; j < hits.Count; j++) {
                            m = hits[j].owner as STMolecule;
                            if (m != null && ignoreMolecules.Exists(iM => iM.molecule == m) == false && m.type == ParticleFactory.ParticleEnum.DTC){
                                AcceptToxin(m, i);
                            }
                        }
                    }
                }
            }
            else {
                DetectMoleculesEvent -= DetectToxin;
                DetectMoleculesEvent += RemoveToxin;
            }
        }

        
    /// <summary>
    /// Turns off every steering behaviour but does not reparent the molecule. Setting blocked stops
    /// OpenClose from opening the channel.
    /// </summary>
    public  void AcceptToxin(STMolecule temp, int index) {
        if (toxinsBonded[index] == null) {
            temp.sBehavior.AllOff();
            toxinOpenSlots--;
            toxinsBonded[index] = temp;
            temp.transform.position = toxinDetectors[index].position;
            blocked = true;
        }
        if (toxinsBonded[0] != null) {
            toxinBondedTimer = Time.timeSinceLevelLoad + toxinBondLength;
        }
        else {
            toxinBondedTimer = float.PositiveInfinity;
        }
    }


    public void RemoveToxin() {
        if (toxinBondedTimer < Time.timeSinceLevelLoad) {
            for (int i = 0; i < toxinsBonded.Length; i++) {
                if (toxinsBonded[i] != null) {
                    // Aims the toxin at the point mirrored away from the channel centre. For
                    // example, a toxin 2 units right of the channel targets 4 units right. Its
                    // behaviour is stepped once before it is destroyed.
                    toxinsBonded[i].sBehavior.targetPos = toxinsBonded[i].transform.position + (toxinsBonded[i].transform.position - transform.position);
                    toxinsBonded[i].sBehavior.SeekVelocityOn();
                    toxinsBonded[i].sBehavior.Update();
                    toxinOpenSlots++;
                    Destroy(toxinsBonded[i].gameObject);
                    toxinsBonded[i] = null;
                }
            }
            DetectMoleculesEvent += DetectToxin;
            DetectMoleculesEvent -= RemoveToxin;
        }
    }

    
    #endregion BlockingToxinInterface Implementations
}
