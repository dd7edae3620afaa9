/*
 * Runs a channel that, while open, pulls firstSolute from outside or inside depending on the sign
 * of the concentration gradient. OnOpen picks the direction and hooks DetectIons, which watches
 * two detectors. The first eligible molecule is parented to animationMover, which is moved to that
 * detector, and is played through the matching animation. EndPass returns carried molecules to the
 * pool, ignores them briefly, and arms a one-shot CheckConcentrationEvent that Update fires while
 * open to re-pick the direction. OpenClose is empty, so opening and closing come from elsewhere.
 */
using UnityEngine;
using Behaviors.Steering;

public class STKChannel : STChannel{



    #region Events
    /// <summary>
    /// After each pass this carries DetectConcentration for a single call.
    /// </summary>
    public delegate void CheckConcentrationDelegate();
    public event CheckConcentrationDelegate CheckConcentrationEvent;

    #endregion Events

    //Transport object storage
    Transform animationMover;

    #region Basic Methods
    protected override void Awake() {
        base.Awake();
        EndTransportEvent += EndPass;
    }
    protected override void Start() {
        base.Start();
        animationMover = transform.FindChild("firstSoluteDetector0");
        animationMover.localPosition = Vector3.zero;
        soluteDetectors = new Transform[2];
        soluteDetectors[0] = transform.FindChild("FauxDetector0");
        soluteDetectors[1] = transform.FindChild("FauxDetector1");
        animationScript = GetComponent<transportControlScript>();
    }

    protected override void Update() {
        if (!SimulationManager.singleton.paused && !SimulationManager.singleton.softPause) {
            if (open && CheckConcentrationEvent != null) {
                CheckConcentrationEvent();
            }
            base.Update();
        }
    }

    #endregion Basic Methods

    #region Membrane Protein Implementation
    /// <summary>
    /// Index 0 sets up the right animation and index 1 the left, and PassMolecule reads those
    /// flags. One molecule is taken per call, after which DetectIons unhooks itself.
    /// </summary>
    public override void DetectIons() {
        base.DetectIons();
        for (int i = 0; i < soluteDetectors.Length; i++) {
            hits = ColliderRegionManager.singelton.OverlapSphere(soluteDetectors[i].GetComponent<SteeringColliderGizmo>().collider, 0.25f);
            for (int j = 0; j < hits.Count; j++) {
                m = hits[j].owner as STMolecule;
                if (m != null && m.type == firstSolute &&
                    ignoreMolecules.Exists(iM => iM.molecule == m) == false &&
                    m.transform.parent != soluteDetectors[i]) {
                    animationMover.localPosition = soluteDetectors[i].localPosition;
                    if (i == 0) {
                        animationScript.setupRight = true;
                    }
                    else if (i == 1) {
                        animationScript.setupLeft = true;
                    }
                    PassMolecule(m);
                    DetectMoleculesEvent -= DetectIons;
                    return;
                }
            }
        }
    }

    protected override void EndPass(STTransporter transporter) {
        // Reparenting a molecule to the pool removes it from animationMover's children and shifts
        // the next child into index i, so i is stepped back to revisit it. With two children, both
        // are transported.
        for (int i = 0; i < animationMover.transform.childCount; i++) {
            m = animationMover.transform.GetChild(i).GetComponent<STMolecule>();
            if (m != null) {
                m.transform.parent = pool.transform;
                m.useSteering = true;
                Transport(m);
                i--;
                
            }
        }

        animationMover.transform.localPosition = Vector3.zero;
        CheckConcentrationEvent += DetectConcentration;
        base.EndPass();
    }

    /// <summary>
    /// Removes any PullNearestParticle handler before choosing a direction. A negative gradient
    /// pulls from outside, and zero or positive pulls from inside. It then unhooks itself, so it
    /// runs once per EndPass.
    /// </summary>
    void DetectConcentration() {
        PullNearestParticleEvent -= PullNearestParticle;
        if (SimulationManager.GetConcentrationGradientsEnum(membrane, false)[firstSolute] < 0) {
            PullOutside();
        }
        else {
            PullInside();
        }
        CheckConcentrationEvent -= DetectConcentration;
    }

    protected override void OpenClose() {

    }
    #region BasicChannelProteins
    protected override void OnOpen() {
        Debug.Log("I'm opening my K Channel");
        base.OnOpen();

        //Determine if we pull in or out
        if (SimulationManager.GetConcentrationGradientsEnum(membrane, false)[firstSolute] < 0) {
            PullOutside();
        }
        else {
            PullInside();
        }

        DetectMoleculesEvent += DetectIons;
    }

    protected override void OnClose() {
        Debug.Log("I'm closing my K Channel");
        base.OnClose();

        for (int i = 0; i < soluteDetectors.Length; i++) {
            for (int j = 0; j < soluteDetectors[i].childCount; j++) {
                m = soluteDetectors[i].GetChild(j).GetComponent<STMolecule>();
                if (m != null) {
                    m.useSteering = true;
                    m.transform.parent = pool.transform;
                }
            }
        }
    }
    #endregion BasicChannelProteins
    #endregion Membrane Protein Implementation
    #region Transportable Membrane Protein Implementation
    protected override void PassMolecule(STMolecule temp) {
        base.PassMolecule(temp);
        temp.transform.position = animationMover.position;
        temp.transform.parent = animationMover;

        // If both setup flags are set, the right animation wins.
        if (animationScript.setupRight) {
            animationScript.playRight = true;
        }
        else if (animationScript.setupLeft) {
            animationScript.playLeft = true;
        }
    }

    protected override void Transport(STMolecule m) {
        base.Transport(m);
        // The 0.75 s ignore entry stops a just-transported molecule from being caught by a
        // detector again straight away.
        ignoreMolecules.Add(new MoleculeInterationObject.ignoreMolecule(m, Time.timeSinceLevelLoad, 0.75f));
    }

    #endregion Transportable Membrane Protein Implementation
}
