/*
 * Drives a vesicle through a staged docking sequence against a target membrane, built as a chain
 * of event handlers that each replace themselves. Update runs once per frame. It first invokes
 * whichever stage is subscribed to MoveToEvent, then advances the steering behaviour and copies
 * its position onto the transform, then polls arrival, SNARE binding and door animation through
 * their own events. Each stage calls OnMoveTo to pick a new resting point beside the membrane,
 * stores the following stage in MoveTo and unsubscribes itself. CheckArriveAtPos subscribes the
 * stored stage only once the vesicle is within 0.05 units of that point. RegisterSNAREs supplies
 * the target membrane, mesh and SNARE transforms that every stage reads, and OnCoupleStart records
 * the vertex groups and original positions that the split, relax, kiss and Decouple steps move or
 * restore.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A Membrane that carries two vSNAREs and docks on another Membrane. It deforms its own mesh and
/// the target's mesh, and animates door meshes between them.
/// </summary>
public class Vesicle : Membrane
{
    /// <summary>
    /// Created in Awake from this GameObject. Update copies its position onto the transform every
    /// frame with z forced to 0.
    /// </summary>
    public Behaviors.Steering.SteeringBehaviors sBehavior;
    /// <summary>
    /// tSNARE_A and tSNARE_B are magnet transforms on the target membrane, set by RegisterSNAREs or
    /// the private MoveToMembrane overload.
    /// </summary>
    public Transform tSNARE_A;
    public Transform tSNARE_B;
    /// <summary>
    /// vSNARE_A and vSNARE_B are this vesicle's own magnet transforms. RegisterSNAREs picks them as
    /// a pair of neighbours.
    /// </summary>
    public Transform vSNARE_A;
    public Transform vSNARE_B;
    public tSnare tSNARE_AComp;
    public tSnare tSNARE_BComp;
    /// <summary>
    /// _AddSnare also assigns the vSNARE components when it spawns the pair. The stage handlers
    /// play their animations and CheckBinding polls their bind state.
    /// </summary>
    public vSnare vSNARE_AComp;
    public vSnare vSNARE_BComp;
    /// <summary>
    /// mesh is set in Start and targetMesh in RegisterSNAREs. Both are marked dynamic because the
    /// stages rewrite their vertices repeatedly.
    /// </summary>
    Mesh mesh;
    Mesh targetMesh;
    Membrane targetMembrane;
    float distance; //distance to describe the arc
    /// <summary>
    /// These four values are passed to AnimateOpen every frame. Each split and relax stage sets
    /// them.
    /// </summary>
    float startIndent;
    float endIndent;
    bool insideSplit;
    bool outsideSplit;
    /// <summary>
    /// Holds the stage to start on the next arrival. CheckArriveAtPos subscribes it to MoveToEvent;
    /// null means arriving starts nothing.
    /// </summary>
    MoveToDelegate MoveTo;

    delegate void MoveToDelegate(Transform transporter1, Transform transporter2, Membrane membrane);

    /// <summary>
    /// Invoked first in every Update. Each stage handler removes itself while running, so a stage
    /// normally runs once per arrival.
    /// </summary>
    event MoveToDelegate MoveToEvent;

    delegate void CheckArriveAtPosDelegate(Vector3 pos, MoveToDelegate MoveTo);

    /// <summary>
    /// Non-null only while the vesicle is seeking a point. Update also uses it to decide whether to
    /// align the rotation.
    /// </summary>
    event CheckArriveAtPosDelegate CheckArriveAtPosEvent;

    delegate void AnimationDelegate(float startIndent, float endIndent, bool insideSplit, bool outsideSplit);

    /// <summary>
    /// Holds AnimateOpen from OnCoupleStart until OnKissComplete.
    /// </summary>
    event AnimationDelegate OnAnimateOpenEvent;

    event AnimationDelegate OnAnimateOpenFinishEvent;

    event FuseDelegate OnCoupleStartEvent;

    public delegate void FuseDelegate();

    /// <summary>
    /// Raised once by CheckBinding, on the frame both vSNAREs report a bind with ion detection
    /// enabled.
    /// </summary>
    public event FuseDelegate OnFuseEvent;

    /// <summary>
    /// Polled every frame. It holds CheckBinding from OnSnareFuse until binding succeeds or
    /// Decouple removes it.
    /// </summary>
    event FuseDelegate CheckBindingEvent;

    private Vector3 tempPosition;
    /// <summary>
    /// MoveToStart steers back to this point after Decouple.
    /// </summary>
    private Vector3 startingPos;
    public Vector3 StartingPos
    {
        get
        {
            return startingPos;
        }
        set
        {
            startingPos = value;
        }
    }

    /// <summary>
    /// Radius of the vesicle. It is added to the stage distance when offsetting from the membrane,
    /// and it also sets the length of vescDirection and the door offset.
    /// </summary>
    public float radius;

    protected override void Awake()
    {
        base.Awake(); //runs after member vars declared
        sBehavior = new Behaviors.Steering.SteeringBehaviors(this.gameObject);
        // Records the spawn position so that MoveToStart can return the vesicle here.
        startingPos = transf.position;
    }

    protected override void Start()
    {
        base.Start();

        // MeshFilter.mesh gives this object its own mesh instance, so vertex edits do not touch a
        // shared asset.
        this.mesh = this.GetComponent<MeshFilter>().mesh;
        mesh.MarkDynamic();

        // Adds a negative z tilt equal to the angle between the reversed membrane normal and
        // vescDirection. Only OnMoveTo assigns those two vectors.
        transf.rotation = Quaternion.Euler(transf.rotation.eulerAngles +Quaternion.Euler(0, 0, -Vector3.Angle(-memDirection, vescDirection)).eulerAngles);

        // The two door roots are found by child name. OnCoupleStart and Decouple index
        // membraneDoor by vesicleDoor's child count, so both roots need matching children.
        vesicleDoor = transf.FindChild("VesicleDoor");
        membraneDoor = transf.FindChild("MembraneDoor");
    }

    private bool updateCollider = false;
    protected void Update()
    {
        // Set whenever the position or rotation changes this frame, so the collider is rebuilt at
        // most once.
        updateCollider = false;

        // Runs the current stage before steering moves the vesicle, so a stage's new target takes
        // effect in the same frame.
        if (MoveToEvent != null)
            MoveToEvent(tSNARE_A, tSNARE_B, targetMembrane);

        sBehavior.Update();

        tempPosition = sBehavior.position;
        // Moves the transform only when steering has shifted it. This keeps z at 0 so the vesicle
        // stays in the 2D plane.
        if (transf.position != tempPosition)
        {
            transf.position = new Vector3(tempPosition.x, tempPosition.y, 0);
            updateCollider = true;
        }

        // Only while seeking. The wanted z rotation is 360 minus the angle between -memDirection
        // and vescDirection; for example, an angle of 30 gives 330 degrees.
        if (CheckArriveAtPosEvent != null)
        {
            // Within 2 degrees of the wanted rotation, the rotation is left alone and only the
            // collider is flagged for a rebuild.
            if (Mathf.Abs((transf.rotation.eulerAngles.z) - (360 - Vector3.Angle(-memDirection, vescDirection))) <= 2)
            {
                updateCollider = true;
            }
            else if (Vector3.Distance(tempPosition, sBehavior.targetPos) > 0.05f)
            {
                transf.rotation = Quaternion.Euler(0, 0, 360 - Vector3.Angle(-memDirection, vescDirection));
                updateCollider = true;
            }
        }

        if (updateCollider)
            steeringCollider.UpdateCollider(mesh);

        // Every spawn point of the outside region follows the vesicle's current position.
        for (int i = 0; i < outsideRegion.spawnPoints.Count; ++i)
            outsideRegion.spawnPoints[i] = transf.position;

        // Binding, then arrival, then door animation run after movement, so they see this frame's
        // position.
        if (CheckBindingEvent != null)
            CheckBindingEvent();

        if (CheckArriveAtPosEvent != null)
            CheckArriveAtPosEvent(sBehavior.targetPos, MoveTo);

        if (OnCoupleStartEvent != null)
            OnCoupleStartEvent();

        if (OnAnimateOpenEvent != null)
            OnAnimateOpenEvent(startIndent, endIndent, insideSplit, outsideSplit);
    }

    /// <summary>
    /// Sets a GameObject target on the steering behaviour. It does not change targetPos or the
    /// stage chain.
    /// </summary>
    public void SeekObj(GameObject obj)
    {
        sBehavior.target = obj;
    }

    #region Event Handlers
    /// <summary>
    /// Magnet indices of the tSNAREs on the target membrane and of the vSNAREs on this vesicle.
    /// They stay -1 until OnCoupleStart searches for them, and getMagnetGizmo reads indexA and
    /// indexB.
    /// </summary>
    int targetIndexA = -1;
    int targetIndexB = -1;
    int indexA = -1;
    int indexB = -1;
    /// <summary>
    /// Starts the docking chain. It heads for a point 1.2 units of gap from the membrane, with
    /// OnSnareFuse queued for arrival.
    /// </summary>
    public void MoveToMembrane()
    {
        MoveTo = OnSnareFuse;
        OnMoveTo(tSNARE_A, tSNARE_B, targetMembrane, 1.2f);
    }

    /// <summary>
    /// Stores the given transporters and membrane, then seeks 1.2 units from it. Unlike the public
    /// overload, it leaves MoveTo as it is.
    /// </summary>
    void MoveToMembrane(Transform transporter1, Transform transporter2, Membrane membrane)
    {
        tSNARE_A = transporter1;
        tSNARE_B = transporter2;
        targetMembrane = membrane;

        OnMoveTo(transporter1, transporter2, membrane, 1.2f);
    }

    Vector3 midPoint;
    /// <summary>
    /// derivitive and instantaneousSlope are reused by OnMoveTo for the membrane curve and by
    /// AnimateOpen for the arcs.
    /// </summary>
    AdvancedMath.CoEffs derivitive;
    float instantaneousSlope;
    float angle;
    float tempAngle;
    float refAngle;
    /// <summary>
    /// memDirection points from the membrane midpoint to the vesicle's target centre. vescDirection
    /// is a radius-length vector in the vesicle's local plane that the door placement uses.
    /// </summary>
    Vector3 memDirection;
    Vector3 vescDirection;
    float dist;
    AdvancedMath.CoEffs arch1;
    AdvancedMath.CoEffs arch2;
    /// <summary>
    /// Original positions saved in OnCoupleStart: 1 holds vesicle inside, 2 vesicle outside, 3
    /// target inside and 4 target outside. Decouple restores them.
    /// </summary>
    Vector3[] tempVertPos1;
    Vector3[] tempVertPos2;
    Vector3[] tempVertPos3;
    Vector3[] tempVertPos4;
    /// <summary>
    /// Vertex index groups chosen in OnCoupleStart. vertexGroups[0] is used as the inside wall and
    /// [1] as the outside wall.
    /// </summary>
    int[] insideTargets;
    int[] outsideTargets;
    int[] targetInsideTargets;
    int[] targetOutsideTargets;
    Vector3[] verts;
    float degrees;
    /// <summary>
    /// Places the steering target beside the membrane, halfway along its curve between the two
    /// transporters. The vesicle centre sits radius + distance from the curve, so roughly distance
    /// is left as a gap. It also turns seeking on and arms the arrival check.
    /// </summary>
    void OnMoveTo(Transform transporter1, Transform transporter2, Membrane membrane, float distance)
    {
        // The membrane is a polynomial in coEffs. Its derivative gives the slope at the midpoint,
        // and the slope gives the normal.
        derivitive = AdvancedMath.GetDeriviative(membrane.coEffs);
        // Measures the approximate arc length between the two transporters, then walks half of it
        // along the curve from transporter1 to find the midpoint.
        midPoint  = sBehavior.targetPos = (Vector3)(AdvancedMath.GetPosOnLineFromLength(transporter1.position, membrane.coEffs, AdvancedMath.GetLineLengthDirvAprox(new Vector2[] { transporter1.position, transporter2.position }, membrane.coEffs, .1f) / 2, .01f));

        // With xDirection the curve is y = f(x). Offsetting by (sin, cos) of -atan(slope) gives
        // the unit normal (-m, 1)/sqrt(1+m^2). For example, slope 1 gives (-0.707, 0.707) times
        // (radius + distance).
        if (membrane.coEffs.xDirection)
        {
            instantaneousSlope = AdvancedMath.GetPolynomialValue(sBehavior.targetPos.x, derivitive);
            angle = -Mathf.Atan(instantaneousSlope);
            sBehavior.targetPos = new Vector3(sBehavior.targetPos.x + (radius + distance) * Mathf.Sin(angle), sBehavior.targetPos.y + (radius + distance) * Mathf.Cos(angle), 0);
        }
        else
        {
            // Otherwise the curve is x = f(y) and the slope is dx/dy.
            instantaneousSlope = AdvancedMath.GetPolynomialValue(sBehavior.targetPos.y, derivitive);
            // The normal is a quarter turn from the arctangent of the slope, toward negative x.
            angle = Mathf.Atan(instantaneousSlope) - Mathf.PI / 2;
            sBehavior.targetPos = new Vector3(sBehavior.targetPos.x + (radius + distance) * Mathf.Sin(angle), sBehavior.targetPos.y + (radius + distance) * Mathf.Cos(angle), 0);
        }

        // Seeking stays on until CheckArriveAtPos turns it off.
        sBehavior.SeekOn();

        // CheckArriveAtPos removes itself on arrival, so each OnMoveTo arms exactly one arrival
        // check.
        CheckArriveAtPosEvent += CheckArriveAtPos;

        // Normal from the curve midpoint to the target centre, used for the rotation in Start and
        // Update.
        memDirection = sBehavior.targetPos - midPoint;
        // Half the angle between the two vSNAREs, in radians.
        tempAngle = Vector3.Angle(vSNARE_A.localPosition, vSNARE_B.localPosition)/2 * Mathf.Deg2Rad;
        // The flag passed to AdvancedMath.Angle depends on whether magnetPositions[0] and vSNARE_A
        // have a positive dot product.
        if (Mathf.Sign(Vector3.Dot(magnetPositions[0].localPosition, vSNARE_A.localPosition)) == 1) //CRITICAL!!
        {
            refAngle = AdvancedMath.Angle(magnetPositions[0].localPosition, vSNARE_A.localPosition, false);
        }
        else
        {
            refAngle = AdvancedMath.Angle(magnetPositions[0].localPosition, vSNARE_A.localPosition, true);
        }
        // A radius-length vector at angle tempAngle + refAngle. AnimateOpen places the doors at
        // its normalized direction times radius.
        vescDirection = new Vector3(Mathf.Cos(tempAngle + refAngle) * radius, Mathf.Sin(tempAngle + refAngle) * radius, 0);

        // Full travel distance for this stage. AnimateOpen divides the remaining distance by it,
        // so a stage whose target equals the current position would divide by zero.
        dist = Vector3.Distance(transf.position, sBehavior.targetPos);
    }

    /// <summary>
    /// Receives the MoveTo value current when Update raises the event.
    /// </summary>
    void CheckArriveAtPos(Vector3 targetPos, MoveToDelegate MoveTo)
    {
        // Arriving within 0.05 units stops seeking and hands control to the queued stage. If
        // MoveTo is null, the subscription adds nothing.
        if (Vector3.Distance(transf.position, targetPos) <= 0.05f)
        {
            sBehavior.SeekOff();

            CheckArriveAtPosEvent -= CheckArriveAtPos;
            MoveToEvent += MoveTo;
        }
    }

    /// <summary>
    /// Subscribes OnCoupleStart only when both vSNAREs are bound and detecting ions, then removes
    /// itself so coupling starts once.
    /// </summary>
    private void CheckBinding()
    {
        if (vSNARE_AComp.hasBind && vSNARE_AComp.detectIonsEnabled && vSNARE_BComp.hasBind && vSNARE_BComp.detectIonsEnabled)
        {
            MoveToEvent += OnCoupleStart;

            CheckBindingEvent -= CheckBinding;

            if (OnFuseEvent != null)
                OnFuseEvent();
        }
    }

    /// <summary>
    /// First stage after arrival. It plays the fuse animations, closes to a 0.4 gap and starts
    /// polling for binding.
    /// </summary>
    void OnSnareFuse(Transform transporter1, Transform transporter2, Membrane membrane)
    {

        vSNARE_AComp.InPlace();
        vSNARE_BComp.InPlace();
        vSNARE_AComp.PlayAnim("Syntaxin2_Fuse");
        vSNARE_BComp.PlayAnim("Syntaxin2_Fuse");

        tSNARE_AComp.PlayAnim(tSnare.animType.fuse);
        tSNARE_BComp.PlayAnim(tSnare.animType.fuse);

        // Removing before adding prevents a second copy of CheckBinding from being subscribed if
        // this stage repeats.
        CheckBindingEvent -= CheckBinding;
        CheckBindingEvent += CheckBinding;
        OnMoveTo(tSNARE_A, tSNARE_B, targetMembrane, 0.4f);

        // No stage is queued for the next arrival; CheckBinding starts coupling instead.
        MoveTo = null;

        MoveToEvent -= OnSnareFuse;
    }

    /// <summary>
    /// Closes to a 0.2 gap, shows the doors, starts AnimateOpen, and works out which mesh vertices
    /// belong to the junction. It also records their current positions.
    /// </summary>
    void OnCoupleStart(Transform transporter1, Transform transporter2, Membrane membrane)
    {
        vSNARE_AComp.PlayAnim("Syntaxin2_Couple");
        vSNARE_BComp.PlayAnim("Syntaxin2_Couple");
        tSNARE_AComp.PlayAnim(tSnare.animType.couple);
        tSNARE_BComp.PlayAnim(tSnare.animType.couple);

        OnMoveTo(transporter1, transporter2, membrane, 0.2f);

        // Both door roots are walked with vesicleDoor's child count, so membraneDoor needs at
        // least as many children.
        for (int i = 0; i < vesicleDoor.childCount; ++i)
        {
            vesicleDoor.GetChild(i).gameObject.SetActive(true);
            membraneDoor.GetChild(i).gameObject.SetActive(true);
        }

        OnAnimateOpenEvent += AnimateOpen;

        //1. get target membrane index of transporter
        for (int i = 0; i < targetMembrane.magnetPositions.Length; ++i)
        {
            // A magnet that is neither tSNARE leaves both indices untouched, so an absent SNARE
            // keeps its index at -1.
            if (targetMembrane.magnetPositions[i] == tSNARE_A)
            {
                targetIndexA = i;
            }
            else if (targetMembrane.magnetPositions[i] == tSNARE_B)
            {
                targetIndexB = i;
            }
        }

        // Picks the vertex group to deform on the target. If either tSNARE sits on the last
        // magnet, the group after it is used; otherwise the group at the lower index. For example,
        // with 6 magnets and A = 5, group 6 is used; with A = 2 and B = 3, group 2.
        if (targetIndexA == targetMembrane.magnetPositions.Length - 1)
        {
            targetInsideTargets = targetMembrane.vertexGroups[0][targetIndexA+1]; //this is the last point index
            targetOutsideTargets = targetMembrane.vertexGroups[1][targetIndexA+1];
        }
        else if (targetIndexB == targetMembrane.magnetPositions.Length - 1)
        {
            targetInsideTargets = targetMembrane.vertexGroups[0][targetIndexB+1];
            targetOutsideTargets = targetMembrane.vertexGroups[1][targetIndexB+1];
        }
        else if (targetIndexA < targetIndexB)
        {
            targetInsideTargets = targetMembrane.vertexGroups[0][targetIndexA];
            targetOutsideTargets = targetMembrane.vertexGroups[1][targetIndexA];
        }
        else
        {
            targetInsideTargets = targetMembrane.vertexGroups[0][targetIndexB];
            targetOutsideTargets = targetMembrane.vertexGroups[1][targetIndexB];
        }

        //2. get index of this transporter
        for (int i = 0; i < magnetPositions.Length; ++i)
        {
            if (magnetPositions[i] == vSNARE_A)
            {
                indexA = i;
            }
            else if (magnetPositions[i] == vSNARE_B)
            {
                indexB = i;
            }
        }

        // On the vesicle, a SNARE on the last magnet selects that magnet's own group, not the one
        // after it. Otherwise the lower index is used.
        if (indexA == magnetPositions.Length - 1)
        {
            insideTargets = vertexGroups[0][indexA];
            outsideTargets = vertexGroups[1][indexA];
        }
        else if (indexB == magnetPositions.Length - 1)
        {
            insideTargets = vertexGroups[0][indexB];
            outsideTargets = vertexGroups[1][indexB];
        }
        else if (indexA < indexB)
        {
            insideTargets = vertexGroups[0][indexA];
            outsideTargets = vertexGroups[1][indexA];
        }
        else
        {
            insideTargets = vertexGroups[0][indexB];
            outsideTargets = vertexGroups[1][indexB];
        }

        // All four buffers are sized by the vesicle's inside group, so the other three groups must
        // be no longer than it.
        tempVertPos1 = new Vector3[insideTargets.Length];
        tempVertPos2 = new Vector3[insideTargets.Length];
        tempVertPos3 = new Vector3[insideTargets.Length];
        tempVertPos4 = new Vector3[insideTargets.Length];

        // Mesh.vertices returns a copy, so this reads the current shape without changing it.
        verts = mesh.vertices;
        for (int i = 0; i < insideTargets.Length; ++i)
            tempVertPos1[i] = verts[insideTargets[i]];
        for (int i = 0; i < outsideTargets.Length; ++i)
            tempVertPos2[i] = verts[outsideTargets[i]];
        verts = targetMesh.vertices;
        for (int i = 0; i < targetInsideTargets.Length; ++i)
            tempVertPos3[i] = verts[targetInsideTargets[i]];
        for (int i = 0; i < targetOutsideTargets.Length; ++i)
            tempVertPos4[i] = verts[targetOutsideTargets[i]];

        // On the next arrival, the outer wall splits first.
        MoveTo = OnOutterVesicleSplit;

        MoveToEvent -= OnCoupleStart;
    }

    /// <summary>
    /// Pulls the outer vesicle wall vertices onto the magnet positions and pinches the target's
    /// inside wall toward them; OnCoupleStart saved the originals.
    /// </summary>
    void OnOutterVesicleSplit(Transform transporter1, Transform transporter2, Membrane membrane)
    {
        // Closes to a 0.15 gap. The mesh edits below use the magnets' positions at this moment.
        OnMoveTo(transporter1, transporter2, membrane, 0.15f);

        // The door arc keeps a constant 0.8 indent, and only the outside door halves animate.
        startIndent = endIndent = .8f;
        insideSplit = false;
        outsideSplit = true;

        verts = mesh.vertices;

        // Two consecutive vertices share one magnet, through i/2. Vesicle vertices are converted
        // from world positions into this transform's local space.
        for (int i = 0; i < outsideTargets.Length; ++i)
        {
            if (getMagnetGizmo(i/2) == -1)
            {
                // When getMagnetGizmo returns -1, the vertex goes to the target membrane's
                // tSNARE_B magnet instead.
                verts[outsideTargets[i]] = transf.worldToLocalMatrix.MultiplyPoint(targetMembrane.magnetPositions[targetIndexB].transform.position);
            }
            else
            {
                verts[outsideTargets[i]] = transf.worldToLocalMatrix.MultiplyPoint(magnetPositions[getMagnetGizmo(i/2)].transform.position);
            }
        }

        mesh.vertices = verts;

        // Runs once per vesicle inside vertex. Each pass copies the whole target vertex array,
        // edits one entry and writes it back.
        for (int i = 0; i < tempVertPos1.Length; ++i)
        {
            if (outsideSplit)
            {
                verts = targetMesh.vertices;
                if (getMagnetGizmo(i/2) == -1)
                {
                    // Target vertices receive world positions with no local conversion, unlike the
                    // vesicle's.
                    verts[targetInsideTargets[i]] = targetMembrane.magnetPositions[targetIndexB].transform.position;
                }
                else
                {
                    verts[targetInsideTargets[i]] = magnetPositions[getMagnetGizmo(i/2)].transform.position;
                }
                targetMesh.vertices = verts;
            }

            if (insideSplit)
            {
                verts = targetMesh.vertices;
                if (getMagnetGizmo(i/2) == -1)
                {
                    verts[targetOutsideTargets[i]] = targetMembrane.magnetPositions[targetIndexB].transform.position;
                }
                else
                {
                    verts[targetOutsideTargets[i]] = magnetPositions[getMagnetGizmo(i/2)].transform.position;
                }
                targetMesh.vertices = verts;

            }
        }

        // The inner wall splits next.
        MoveTo = OnInnerVesicleSplit;

        MoveToEvent -= OnOutterVesicleSplit;
    }

    /// <summary>
    /// Same as the outer split, but for the inner wall.
    /// </summary>
    void OnInnerVesicleSplit(Transform transporter1, Transform transporter2, Membrane membrane)
    {
        // Closes further, to a 0.1 gap, with both door halves animating.
        OnMoveTo(transporter1, transporter2, membrane, 0.1f);

        startIndent = 0.8f;
        endIndent = 0.8f;
        insideSplit = true;
        outsideSplit = true;

        // Same snapping as the outer split, now for the vesicle's inside wall.
        verts = mesh.vertices;
        for (int i = 0; i < insideTargets.Length; ++i)
        {
            if (getMagnetGizmo(i/2) == -1)
            {
                verts[insideTargets[i]] = transf.worldToLocalMatrix.MultiplyPoint(targetMembrane.magnetPositions[targetIndexB].transform.position);
            }
            else
            {
                verts[insideTargets[i]] = transf.worldToLocalMatrix.MultiplyPoint(magnetPositions[getMagnetGizmo(i/2)].transform.position);
            }
        }
        mesh.vertices = verts;
        for (int i = 0; i < tempVertPos1.Length; ++i)
        {
            if (outsideSplit)
            {
                verts = targetMesh.vertices;
                if (getMagnetGizmo(i/2) == -1)
                {
                    verts[targetInsideTargets[i]] = targetMembrane.magnetPositions[targetIndexB].transform.position;
                }
                else
                {
                    verts[targetInsideTargets[i]] = magnetPositions[getMagnetGizmo(i/2)].transform.position;
                }
                targetMesh.vertices = verts;
            }

            if (insideSplit)
            {
                verts = targetMesh.vertices;
                if (getMagnetGizmo(i/2) == -1)
                {
                    verts[targetOutsideTargets[i]] = targetMembrane.magnetPositions[targetIndexB].transform.position;
                }
                else
                {
                    verts[targetOutsideTargets[i]] = magnetPositions[getMagnetGizmo(i/2)].transform.position;
                }
                targetMesh.vertices = verts;
            }

            // The target collider is rebuilt after every vertex pair pass, not once at the end.
            targetMembrane.steeringCollider.UpdateCollider(targetMesh);
        }

        MoveTo = OnSnareRelax;

        MoveToEvent -= OnInnerVesicleSplit;
    }

    /// <summary>
    /// Walks backwards from indexA, wrapping past 0 to the end of the ring, and returns -1 once the
    /// walk would pass indexB. For example, with 6 magnets, indexA 2 and indexB 3: i = 0, 1, 2 give
    /// 2, 1, 0; i = 3, 4, 5 give 5, 4, 3; i = 6 gives -1.
    /// </summary>
    int getMagnetGizmo(int i)
    {
        if (indexA - i >= 0)
        {
            return indexA - i;
        }
        else if (magnetPositions.Length + indexA - i >= indexB)
        {
            return magnetPositions.Length + indexA - i;
        }
        else 
        {
            return -1;
        }
    }

    /// <summary>
    /// Backs out to a 0.4 gap while the door indent eases from 0.8 to 0.2. The target vertices are
    /// re-snapped to the magnets' current positions.
    /// </summary>
    void OnSnareRelax(Transform transporter1, Transform transporter2, Membrane membrane)
    {
        OnMoveTo(transporter1, transporter2, membrane, 0.4f);

        startIndent = 0.8f;
        endIndent = 0.2f;
        insideSplit = true;
        outsideSplit = true;

        for (int i = 0; i < tempVertPos1.Length; ++i)
        {
            if (outsideSplit)
            {
                verts = targetMesh.vertices;
                if (getMagnetGizmo(i/2) == -1)
                {
                    verts[targetInsideTargets[i]] = targetMembrane.magnetPositions[targetIndexB].transform.position;
                }
                else
                {
                    verts[targetInsideTargets[i]] = magnetPositions[getMagnetGizmo(i/2)].transform.position;
                }
                targetMesh.vertices = verts;
            }

            if (insideSplit)
            {
                verts = targetMesh.vertices;
                if (getMagnetGizmo(i/2) == -1)
                {
                    verts[targetOutsideTargets[i]] = targetMembrane.magnetPositions[targetIndexB].transform.position;
                }
                else
                {
                    verts[targetOutsideTargets[i]] = magnetPositions[getMagnetGizmo(i/2)].transform.position;
                }
                targetMesh.vertices = verts;
            }

            targetMembrane.steeringCollider.UpdateCollider(targetMesh);
        }

        // Rebuilds the vesicle's collider from its already deformed mesh.
        steeringCollider.UpdateCollider(mesh);

        // The final arrival completes the kiss.
        MoveTo = OnKissComplete;

        MoveToEvent -= OnSnareRelax;
    }

    /// <summary>
    /// Does not call OnMoveTo, so no further arrival check is armed and the chain ends here.
    /// </summary>
    void OnKissComplete(Transform transporter1, Transform transporter2, Membrane membrane)
    {
        // Snaps both vesicle walls in one pass and writes the mesh once.
        verts = mesh.vertices;
        for (int i = 0; i < insideTargets.Length; ++i)
        {
            if (getMagnetGizmo(i/2) == -1)
            {
                verts[insideTargets[i]] = transf.worldToLocalMatrix.MultiplyPoint(targetMembrane.magnetPositions[targetIndexB].transform.position);
            }
            else
            {
                verts[insideTargets[i]] = transf.worldToLocalMatrix.MultiplyPoint(magnetPositions[getMagnetGizmo(i/2)].transform.position);
            }
        }
        for (int i = 0; i < outsideTargets.Length; ++i)
        {
            if (getMagnetGizmo(i/2) == -1)
            {
                verts[outsideTargets[i]] = transf.worldToLocalMatrix.MultiplyPoint(targetMembrane.magnetPositions[targetIndexB].transform.position);
            }
            else
            {
                verts[outsideTargets[i]] = transf.worldToLocalMatrix.MultiplyPoint(magnetPositions[getMagnetGizmo(i/2)].transform.position);
            }
        }
        mesh.vertices = verts;
        // Unlike the earlier stages, the target array is read once and written once. The split
        // flags are still both true from OnSnareRelax.
        verts = targetMesh.vertices;
        for (int i = 0; i < tempVertPos1.Length; ++i)
        {
            if (outsideSplit)
            {
                if (getMagnetGizmo(i/2) == -1)
                {
                    verts[targetInsideTargets[i]] = targetMembrane.magnetPositions[targetIndexB].transform.position;
                }
                else
                {
                    verts[targetInsideTargets[i]] = magnetPositions[getMagnetGizmo(i/2)].transform.position;
                }
            }

            if (insideSplit)
            {
                if (getMagnetGizmo(i/2) == -1)
                {
                    verts[targetOutsideTargets[i]] = targetMembrane.magnetPositions[targetIndexB].transform.position;
                }
                else
                {
                    verts[targetOutsideTargets[i]] = magnetPositions[getMagnetGizmo(i/2)].transform.position;
                }
            }
        }
        targetMesh.vertices = verts;
        targetMembrane.steeringCollider.UpdateCollider(targetMesh);

        // Joins the target membrane's outside region with this vesicle's outside region in the
        // shared space container.
        SimulationManager.spaceContainer.MergeRegions(targetMembrane.outsideRegion, outsideRegion);

        // Clearing MoveTo and removing AnimateOpen stops all further stage and door updates until
        // Decouple.
        MoveTo = null;

        MoveToEvent -= OnKissComplete;

        OnAnimateOpenEvent -= AnimateOpen;
    }

    /// <summary>
    /// Per-frame copies of the door meshes on the vesicle side. The m-prefixed arrays are the
    /// matching copies on the target side.
    /// </summary>
    Vector3[] doorVerts1;
    Vector3[] doorVerts2;
    Vector3[] doorVerts3;
    Vector3[] doorVerts4;
    Vector3[] doorBackgroundVerts;
    Vector2[] doorBackgroundUVs;

    Transform membraneDoor;
    Vector3[] mDoorVerts1;
    Vector3[] mDoorVerts2;
    Vector3[] mDoorVerts3;
    Vector3[] mDoorVerts4;
    Vector3[] mDoorBackgroundVerts;
    Vector2[] mDoorBackgroundUVs;

    /// <summary>
    /// Horizontal step between door vertex columns.
    /// </summary>
    float interval;

    Transform vesicleDoor;
    Vector3 tempRot;
    Quaternion rot;
    /// <summary>
    /// Rebuilds the swinging door meshes each frame as strips that follow two parabolic arcs. Their
    /// bulge shrinks or grows as the vesicle travels the current stage.
    /// </summary>
    void AnimateOpen(float startIndent, float endIndent, bool insideSplit, bool outsideSplit)
    {
        // Progress is 1 minus remaining distance over dist, clamped by Lerp to 0..1. For example,
        // in the relax stage with dist 2 and 0.5 left, the progress is 0.75 and the indent is 0.8
        // + (0.2 - 0.8) * 0.75 = 0.35.
        indentDiff = Mathf.Lerp(startIndent, endIndent, 1 - (Vector3.Distance(sBehavior.targetPos, base.transform.position) / dist));

        // Each arc spans the gap between a vSNARE and its tSNARE.
        float distance = Vector3.Distance(vSNARE_A.position, tSNARE_A.position);
        float distance2 = Vector3.Distance(vSNARE_B.position, tSNARE_B.position);
        // Three points define each arc: the ends at height 0 and the apex at +indent for arch1 or
        // -indent for arch2, so the arcs bulge in opposite directions.
        pts1 = new Vector2[] { new Vector2(0, 0), new Vector2(distance / 2, indentDiff), new Vector2(distance , 0) };
        pts2 = new Vector2[] { new Vector2(0, 0), new Vector2(distance2 / 2, -indentDiff), new Vector2(distance2 , 0) };

        // Fits polynomial coefficients through each three-point set.
        arch1 = AdvancedMath.SolvePolynomial(pts1);
        arch2 = AdvancedMath.SolvePolynomial(pts2);


        // Splits each arc into 12 segments for the debug preview, drawn for 2 seconds.
        x1 = (pts1[pts1.Length - 1].x - pts1[0].x) / 12;
        x2 = (pts2[pts2.Length - 1].x - pts2[0].x) / 12;
        for (int j = 0; j < 12; ++j)
        {
            Debug.DrawLine(new Vector3(pts1[0].x + x1 * j, AdvancedMath.GetPolynomialValue(pts1[0].x + x1 * j, arch1)), new Vector3(pts1[0].x + x1 * (j + 1), AdvancedMath.GetPolynomialValue(pts1[0].x + x1 * (j + 1), arch1)), Color.red, 2);
            Debug.DrawLine(new Vector3(pts2[0].x + x2 * j, AdvancedMath.GetPolynomialValue(pts2[0].x + x2 * j, arch2)), new Vector3(pts2[0].x + x2 * (j + 1), AdvancedMath.GetPolynomialValue(pts2[0].x + x2 * (j + 1), arch2)), Color.yellow, 2);

        }

        // These are copies, so the edits below only show once they are assigned back.
        doorVerts1 = vesicleDoor.FindChild("SwingingDoor1").GetComponent<MeshFilter>().mesh.vertices;
        doorVerts2 = vesicleDoor.FindChild("SwingingDoor2").GetComponent<MeshFilter>().mesh.vertices;
        doorVerts3 = vesicleDoor.FindChild("SwingingDoor3").GetComponent<MeshFilter>().mesh.vertices;
        doorVerts4 = vesicleDoor.FindChild("SwingingDoor4").GetComponent<MeshFilter>().mesh.vertices;
        doorBackgroundVerts = vesicleDoor.FindChild("DoorBackground1").GetComponent<MeshFilter>().mesh.vertices;
        doorBackgroundUVs = vesicleDoor.FindChild("DoorBackground1").GetComponent<MeshFilter>().mesh.uv;

        //target membrane
        mDoorVerts1 = membraneDoor.FindChild("SwingingDoor1").GetComponent<MeshFilter>().mesh.vertices;
        mDoorVerts2 = membraneDoor.FindChild("SwingingDoor2").GetComponent<MeshFilter>().mesh.vertices;
        mDoorVerts3 = membraneDoor.FindChild("SwingingDoor3").GetComponent<MeshFilter>().mesh.vertices;
        mDoorVerts4 = membraneDoor.FindChild("SwingingDoor4").GetComponent<MeshFilter>().mesh.vertices;
        mDoorBackgroundVerts = membraneDoor.FindChild("DoorBackground1").GetComponent<MeshFilter>().mesh.vertices;
        mDoorBackgroundUVs = membraneDoor.FindChild("DoorBackground1").GetComponent<MeshFilter>().mesh.uv;

        // Step of one sixteenth of the A-side gap. Door 2 and door 3 use the same step even though
        // they follow arch2.
        interval = distance / 16;
        for (int i = 0; i < doorVerts1.Length; ++i)
        {
            // Even and odd vertices pair up at the same x: one lies on the arc, the other is
            // offset 0.2 along the arc's normal, forming a strip of quads.
            if (i % 2 == 0)
            {

                if (outsideSplit)
                {
                    // Vesicle doors sample from the arc start. Membrane doors start at the apex x,
                    // pts[1].x, which is half the gap.
                    doorVerts1[i] = new Vector3(pts1[0].x + interval * i, AdvancedMath.GetPolynomialValue(pts1[0].x + interval * i, arch1));
                    mDoorVerts1[i] = new Vector3(pts1[1].x + interval * i, AdvancedMath.GetPolynomialValue(pts1[1].x + interval * i, arch1));

                    // The normal comes from the arc's slope, as in OnMoveTo: (sin, cos) of
                    // -atan(slope).
                    instantaneousSlope = AdvancedMath.GetPolynomialValue(pts2[0].x + interval * i, AdvancedMath.GetDeriviative(arch2));
                    angle = -Mathf.Atan(instantaneousSlope);
                    doorVerts2[i] = new Vector3(pts2[0].x + interval * i, AdvancedMath.GetPolynomialValue(pts2[0].x + interval * i, arch2)) + new Vector3(Mathf.Sin(angle), Mathf.Cos(angle), 0)*.2f;

                    instantaneousSlope = AdvancedMath.GetPolynomialValue(pts2[1].x + interval * i, AdvancedMath.GetDeriviative(arch2));
                    angle = -Mathf.Atan(instantaneousSlope);
                    mDoorVerts2[i] = new Vector3(pts2[1].x + interval * i, AdvancedMath.GetPolynomialValue(pts2[1].x + interval * i, arch2)) + new Vector3(Mathf.Sin(angle), Mathf.Cos(angle), 0)*.2f;
                }
                if (insideSplit)
                {
                    doorVerts3[i] = new Vector3(pts2[0].x + interval * i, AdvancedMath.GetPolynomialValue(pts2[0].x + interval * i, arch2));
                    mDoorVerts3[i] = new Vector3(pts2[1].x + interval * i, AdvancedMath.GetPolynomialValue(pts2[1].x + interval * i, arch2));

                    instantaneousSlope = AdvancedMath.GetPolynomialValue(pts1[0].x + interval * i, AdvancedMath.GetDeriviative(arch1));
                    angle = -Mathf.Atan(instantaneousSlope);
                    doorVerts4[i] = new Vector3(pts1[0].x + interval * i, AdvancedMath.GetPolynomialValue(pts1[0].x + interval * i, arch1)) + new Vector3(Mathf.Sin(angle), Mathf.Cos(angle), 0)*.2f;



                    // The second-to-last vertex of membrane door 4 is pinned to the arc's end
                    // point plus 0.2 in x.
                    if (i == mDoorVerts4.Length - 2)
                    {
                        mDoorVerts4[i] = pts1[2] + new Vector2(.2f, 0);
                    }
                    else
                    {
                        instantaneousSlope = AdvancedMath.GetPolynomialValue(pts1[1].x + interval * i, AdvancedMath.GetDeriviative(arch1));
                        angle = -Mathf.Atan(instantaneousSlope);
                        mDoorVerts4[i] = new Vector3(pts1[1].x + interval * i, AdvancedMath.GetPolynomialValue(pts1[1].x + interval * i, arch1)) + new Vector3(Mathf.Sin(angle), Mathf.Cos(angle), 0) * .2f;
                    }
                }

            }
            else
            {

                if (outsideSplit)
                {
                    // Odd vertices reuse the previous even vertex's x, so each pair is a
                    // cross-section of the strip.
                    instantaneousSlope = AdvancedMath.GetPolynomialValue(pts1[0].x + interval * (i-1), AdvancedMath.GetDeriviative(arch1));
                    angle = -Mathf.Atan(instantaneousSlope);
                    doorVerts1[i] = new Vector3(pts1[0].x + interval * (i - 1), AdvancedMath.GetPolynomialValue(pts1[0].x + interval * (i - 1), arch1))-new Vector3(Mathf.Sin(angle),Mathf.Cos(angle),0)*.2f;

                    instantaneousSlope = AdvancedMath.GetPolynomialValue(pts1[1].x + interval * (i-1), AdvancedMath.GetDeriviative(arch1));
                    angle = -Mathf.Atan(instantaneousSlope);
                    mDoorVerts1[i] = new Vector3(pts1[1].x + interval * (i - 1), AdvancedMath.GetPolynomialValue(pts1[1].x + interval * (i - 1), arch1))-new Vector3(Mathf.Sin(angle), Mathf.Cos(angle), 0)*.2f;


                    doorVerts2[i] = new Vector3(pts2[0].x + interval * (i - 1), AdvancedMath.GetPolynomialValue(pts2[0].x + interval * (i - 1), arch2));
                    mDoorVerts2[i] = new Vector3(pts2[1].x + interval * (i - 1), AdvancedMath.GetPolynomialValue(pts2[1].x + interval * (i - 1), arch2));
                }


                if (insideSplit)
                {
                    instantaneousSlope = AdvancedMath.GetPolynomialValue(pts2[0].x + interval * (i - 1), AdvancedMath.GetDeriviative(arch2));
                    angle = -Mathf.Atan(instantaneousSlope);
                    doorVerts3[i] = new Vector3(pts2[0].x + interval * (i - 1), AdvancedMath.GetPolynomialValue(pts2[0].x + interval * (i - 1), arch2))-new Vector3(Mathf.Sin(angle),Mathf.Cos(angle),0)*.2f;
                    doorBackgroundVerts[i - 1] = doorVerts3[i];

                    // The last vertex of membrane door 3 is pinned to arch2's end point plus 0.2
                    // in x.
                    if (i == mDoorVerts3.Length - 1)
                    {
                        mDoorVerts3[i] = pts2[2] + new Vector2(.2f, 0);
                    }
                    else
                    {
                        instantaneousSlope = AdvancedMath.GetPolynomialValue(pts2[1].x + interval * (i - 1), AdvancedMath.GetDeriviative(arch2));
                        angle = -Mathf.Atan(instantaneousSlope);
                        mDoorVerts3[i] = new Vector3(pts2[1].x + interval * (i - 1), AdvancedMath.GetPolynomialValue(pts2[1].x + interval * (i - 1), arch2)) -new Vector3(Mathf.Sin(angle), Mathf.Cos(angle), 0)*.2f;
                    }

                    doorVerts4[i] = new Vector3(pts1[0].x + interval * (i - 1), AdvancedMath.GetPolynomialValue(pts1[0].x + interval * (i - 1), arch1));
                    mDoorVerts4[i] = new Vector3(pts1[1].x + interval * (i - 1), AdvancedMath.GetPolynomialValue(pts1[1].x + interval * (i - 1), arch1));
                }

            }

        }
        // The background grid spans a tenth of the vSNARE-to-vSNARE distance per column.
        distance2 = Vector3.Distance(vSNARE_A.position, vSNARE_B.position);
        interval = distance2 / 10;
        for (int i = 0; i < pts2.Length; ++i)
        {
            pts2[i] = new Vector2(pts2[i].x, pts2[i].y + distance2);
        }
        if (insideSplit)
        {
            for (int j = 0; j < 12; ++j)
            {
                Debug.DrawLine(new Vector3(pts1[0].x + x1 * j, AdvancedMath.GetPolynomialValue(pts1[0].x + x1 * j, arch1)), new Vector3(pts1[0].x + x1 * (j + 1), AdvancedMath.GetPolynomialValue(pts1[0].x + x1 * (j + 1), arch1)), Color.blue, 2);
                Debug.DrawLine(new Vector3(pts2[0].x + x2 * j, AdvancedMath.GetPolynomialValue(pts2[0].x + x2 * j, arch2)), new Vector3(pts2[0].x + x2 * (j + 1), AdvancedMath.GetPolynomialValue(pts2[0].x + x2 * (j + 1), arch2)), Color.green, 2);
            }
            float newY; float newX;
            for (int j = 0; j < 5; ++j)
            {
                for (int i = 0; i < 5; ++i)
                {
                    // 5 by 5 grid: each column starts on arch1 and moves 0.2 times the row index
                    // toward arch2, so row 4 lies 80 percent of the way across.
                    doorBackgroundVerts[(j * 5) + i] = new Vector3(pts1[0].x + interval * i, AdvancedMath.GetPolynomialValue(pts1[0].x + interval * i, arch1));
                    doorBackgroundVerts[(j * 5) + i] += (new Vector3(pts2[0].x + interval * i, AdvancedMath.GetPolynomialValue(pts2[0].x + interval * i, arch2)) - (doorBackgroundVerts[(j * 5) + i])) * (0.2f * j);
                    
                    // Membrane background rows blend from door 4's even vertices to door 3's odd
                    // vertices in quarter steps, so the door meshes need at least 10 vertices.
                    mDoorBackgroundVerts[(j * 5) + i] = (mDoorVerts4[i * 2] + (mDoorVerts3[(i * 2) + 1] - mDoorVerts4[i * 2]) * (0.25f * (j)));


                    // The UV x runs -2 to 2. The UV y is j - 2 + (j - 2)/(1 + |j - 2|), which
                    // gives -2.67, -1.5, 0, 1.5 and 2.67 for rows 0 to 4. The membrane side
                    // mirrors x.
                    newX = i - 2;
                    newY = j - 2 + ((j - 2.0f) / (1 + Mathf.Abs(j - 2.0f)));
                    doorBackgroundUVs[(j * 5) + i] = new Vector2(newX, newY);

                    mDoorBackgroundUVs[(j * 5) + i] = new Vector2(-newX, newY);


                }
            }
        }

        // Writing the copied arrays back is what updates the visible door meshes.
        vesicleDoor.FindChild("SwingingDoor1").GetComponent<MeshFilter>().mesh.vertices = doorVerts1;
        vesicleDoor.FindChild("SwingingDoor2").GetComponent<MeshFilter>().mesh.vertices = doorVerts2;
        vesicleDoor.FindChild("SwingingDoor3").GetComponent<MeshFilter>().mesh.vertices = doorVerts3;
        vesicleDoor.FindChild("SwingingDoor4").GetComponent<MeshFilter>().mesh.vertices = doorVerts4;
        vesicleDoor.position = vSNARE_A.parent.position;

        membraneDoor.FindChild("SwingingDoor1").GetComponent<MeshFilter>().mesh.vertices = mDoorVerts1;
        membraneDoor.FindChild("SwingingDoor2").GetComponent<MeshFilter>().mesh.vertices = mDoorVerts2;
        membraneDoor.FindChild("SwingingDoor3").GetComponent<MeshFilter>().mesh.vertices = mDoorVerts3;
        membraneDoor.FindChild("SwingingDoor4").GetComponent<MeshFilter>().mesh.vertices = mDoorVerts4;
        membraneDoor.position = vSNARE_A.parent.position;

        // The door roots sit at radius along vescDirection in local space, overriding the world
        // position set just above.
        vesicleDoor.localPosition = vescDirection.normalized * radius;
        membraneDoor.localPosition = vescDirection.normalized * radius;
        // Rotates the doors by the vSNARE's membrane index times 60 degrees plus 30. For example,
        // index 2 gives 150 degrees.
        vesicleDoor.localRotation = Quaternion.Euler(0, 0, vSNARE_AComp.GetMembraneIndex() * (360 / 6) + (360 / 6) / 2);
        membraneDoor.localRotation = Quaternion.Euler(0, 0, vSNARE_AComp.GetMembraneIndex() * (360 / 6) + (360 / 6) / 2);
        vesicleDoor.FindChild("SwingingDoor1").position = vSNARE_A.position;
        vesicleDoor.FindChild("SwingingDoor2").position = vSNARE_B.position;
        vesicleDoor.FindChild("SwingingDoor3").position = vSNARE_B.position; //this is the mesh vertex so the angle doesn't matter for the background rotation
        vesicleDoor.FindChild("SwingingDoor4").position = vSNARE_A.position;

        membraneDoor.FindChild("SwingingDoor1").position = vSNARE_A.position;
        membraneDoor.FindChild("SwingingDoor2").position = vSNARE_B.position;
        membraneDoor.FindChild("SwingingDoor3").position = vSNARE_B.position; //this is the mesh vertex so the angle doesn't matter for the background rotation
        membraneDoor.FindChild("SwingingDoor4").position = vSNARE_A.position;

        // Both backgrounds are flipped 180 degrees about y.
        vesicleDoor.FindChild("DoorBackground1").localRotation = Quaternion.Euler(0, 180, 0);

        membraneDoor.FindChild("DoorBackground1").localRotation = Quaternion.Euler(0, 180, 0);
    }
    #endregion

    #region Custom add transporter
    /*
     * Think about this statement, "the vesicle's snares exist in the vesicle's membrane's space
     * They take up space in the outside space of the vesicle's membrane. This means that objects
     * that can freely move outside of the membrane cannon enter these spaces
     * 
     * They also classify as phospholipids that can be absorbed back into the vesicle membrane and mess up the pore
     * That is why when it releases its snares, they go back into the vesicle's membrane space
     */
    int stopPoint;
    bool found;
    MembraneObject t;
    /// <summary>
    /// Places a vSNARE pair on two neighbouring empty magnets, searching from requestPos up to
    /// range, or the whole ring when range is out of bounds.
    /// </summary>
    protected override void _AddSnare(string type = null, MembraneObject typeEnum = null, int requestPos = 0, int range = -1)
    {
        // Lazily sizes the slot array when it is missing or no longer matches the magnet count.
        if (transportersInPositions == null || transportersInPositions.Length != magnetPositions.Length) //from membrane - awake
        {
            Initialize();
        }

        stopPoint = range;

        if (stopPoint < 0 || stopPoint > magnetPositions.Length)
            stopPoint = magnetPositions.Length;

        found = false;
        for (int i = requestPos; i < stopPoint; ++i)
        {
            // The partner slot is the next magnet, wrapping to 0 at stopPoint. For example, with 6
            // magnets and no range, i = 5 pairs with 0.
            int j = (i + 1) == stopPoint ? 0 : (i + 1);
            //for now for simplicity we will not be accessing in between phospholipids. can change anytime

            if (transportersInPositions[i] == null && transportersInPositions[j] == null)
            {
                found = true;
                t = null;
                // Without a type, t stays null, so the first free pair triggers the warning and
                // returns.
                if (typeEnum != null)
                {
                    t = TransporterFactory.make(typeEnum, magnetPositions[i].position);
                    // The first SNARE's x rotation is 90 minus the magnet's z, less half the angle
                    // per gizmo. With 6 gizmos and a magnet at z 0, that is 90 - 0 - 30 = 60. The
                    // z axis flips by flipInsideNormal.
                    tempRot = new Vector3(90 - magnetPositions[i].localRotation.eulerAngles.z - 360 / magnetGizmos.Length / 2.0f, 90, flipInsideNormal ? 0 : 180);
                    rot = new Quaternion();
                    rot.eulerAngles = tempRot;
                    t.transform.localRotation = rot;
                    transportersInPositions[i] = t.gameObject;
                    transportersInPositions[i].transform.parent = transform;

                    stTransporter = transportersInPositions[i].GetComponent<MembraneObject>();
                    if (stTransporter != null)
                    {
                        stTransporter.AddToMembrane(this, i);//after everything happens, inherited, &assigned etc. help init the transporter

                    }
                    // The spawned components become the vSNAREs that CheckBinding and the stages
                    // drive.
                    vSNARE_AComp = stTransporter as vSnare;

                    // The second SNARE mirrors the first: -90 minus the magnet's z, plus half the
                    // gizmo angle. It is then flagged as the B SNARE.
                    t = TransporterFactory.make(typeEnum, magnetPositions[j].position);
                    tempRot = new Vector3(-90 - magnetPositions[j].localRotation.eulerAngles.z + 360 / magnetGizmos.Length / 2.0f, 90 , flipInsideNormal ? 0 : 180);
                    rot = new Quaternion();
                    rot.eulerAngles = tempRot;
                    t.transform.localRotation = rot;
                    transportersInPositions[j] = t.gameObject;
                    transportersInPositions[j].transform.parent = transform;

                    stTransporter = transportersInPositions[j].GetComponent<MembraneObject>();
                    (stTransporter as Snare).isBsnare = true;
                    if (stTransporter != null)
                    {
                        stTransporter.AddToMembrane(this, j);//after everything happens, inherited, &assigned etc. help init the transporter

                    }
                    vSNARE_BComp = stTransporter as vSnare;



                    // Only the first free pair is used.
                    break;
                }

                if (t == null)
                {
                    Debug.LogWarning("Bad Transporter name supplied: " + type + " or Bad Transporter type supplied: " + typeEnum);
                    return;
                }
            }

        }

        // If nothing was free from requestPos on, the request is handed to _AddTransporter with
        // range -1.
        if (!found && requestPos > 0)
        {
            _AddTransporter(type, typeEnum, requestPos, -1);
        }
    }
    #endregion

    /// <summary>
    /// Links this vesicle's neighbouring magnet pair to a neighbouring tSNARE pair on the target
    /// membrane. The tSNARE index + 1 does not wrap, while the vSNARE index wraps to 0.
    /// </summary>
    public void RegisterSNAREs(int vSNAREStartPos, Membrane membrane, int tSNAREStartPos)
    {
        tSNARE_A = membrane.magnetPositions[tSNAREStartPos];
        tSNARE_AComp = membrane.transportersInPositions[tSNAREStartPos].GetComponent<tSnare>();
        tSNARE_B = membrane.magnetPositions[tSNAREStartPos + 1];
        tSNARE_BComp = membrane.transportersInPositions[tSNAREStartPos+1].GetComponent<tSnare>();
        vSNARE_A = magnetPositions[vSNAREStartPos];
        vSNARE_B = magnetPositions[vSNAREStartPos + 1 == magnetPositions.Length ? 0 : vSNAREStartPos + 1];

        targetMembrane = membrane;
        // The target mesh is marked dynamic because every stage rewrites its vertices.
        targetMesh = targetMembrane.GetComponent<MeshFilter>().mesh;
        targetMesh.MarkDynamic();
    }

    int[] tris;
    Vector2[] uvs;
    /// <summary>
    /// Restores both meshes and hides the doors, but only if coupling has recorded vertex groups,
    /// then always sends the vesicle back to its start.
    /// </summary>
    public void Decouple()
    {
        verts = mesh.vertices;
        // insideTargets stays null until OnCoupleStart runs, so earlier stages skip straight to
        // MoveToStart.
        if (insideTargets != null)
        {
            CheckBindingEvent -= CheckBinding;
            // Restores the positions saved by OnCoupleStart.
            for (int i = 0; i < insideTargets.Length; ++i)
            {
                if (getMagnetGizmo(i/2) == -1)
                {
                    verts[insideTargets[i]] = tempVertPos1[i];
                }
                else
                {
                    verts[insideTargets[i]] = tempVertPos1[i];
                }
            }
            for (int i = 0; i < outsideTargets.Length; ++i)
            {
                if (getMagnetGizmo(i/2) == -1)
                {
                    verts[outsideTargets[i]] = tempVertPos2[i];
                }
                else
                {
                    verts[outsideTargets[i]] = tempVertPos2[i];
                }
            }
            // Clear empties the mesh, so triangles and UVs are copied first. Vertices are then set
            // before triangles so the indices have vertices to refer to.
            tris = mesh.triangles;
            uvs = mesh.uv;
            mesh.Clear();
            mesh.vertices = verts;
            mesh.triangles = tris;
            mesh.uv = uvs;

            steeringCollider.UpdateCollider(mesh);

            // The same restore and rebuild is applied to the target membrane's mesh.
            verts = targetMesh.vertices;
            for (int i = 0; i < targetInsideTargets.Length; ++i)
            {
                if (getMagnetGizmo(i/2) == -1)
                {
                    verts[targetInsideTargets[i]] = tempVertPos3[i];
                }
                else
                {
                    verts[targetInsideTargets[i]] = tempVertPos3[i];
                }
            }
            for (int i = 0; i < targetOutsideTargets.Length; ++i)
            {
                if (getMagnetGizmo(i/2) == -1)
                {
                    verts[targetOutsideTargets[i]] = tempVertPos4[i];
                }
                else
                {
                    verts[targetOutsideTargets[i]] = tempVertPos4[i];
                }
            }

            tris = targetMesh.triangles;
            uvs = targetMesh.uv;
            targetMesh.Clear();
            targetMesh.vertices = verts;
            targetMesh.triangles = tris;
            targetMesh.uv = uvs;


            targetMembrane.steeringCollider.UpdateCollider(targetMesh);

            // Hides every door child again, using vesicleDoor's child count for both roots.
            for (int i = 0; i < vesicleDoor.childCount; ++i)
            {
                vesicleDoor.GetChild(i).gameObject.SetActive(false);
                membraneDoor.GetChild(i).gameObject.SetActive(false);
            }
        }

        MoveToStart();
    }

    /// <summary>
    /// Steers back to the Awake position with no stage queued, and plays the fuse animations in
    /// reverse.
    /// </summary>
    private void MoveToStart()
    {
        sBehavior.targetPos = startingPos;
        sBehavior.SeekOn();
        MoveTo = null;

        // The arrival check also re-enables rotation alignment in Update while returning.
        CheckArriveAtPosEvent += CheckArriveAtPos;

        vSNARE_AComp.PlayAnimReverse("Syntaxin2_Fuse");
        vSNARE_BComp.PlayAnimReverse("Syntaxin2_Fuse");
        tSNARE_AComp.PlayAnimReverse(tSnare.animType.fuse);
        tSNARE_BComp.PlayAnimReverse(tSnare.animType.fuse);
    }



    Vector3 indent1 = new Vector3();
    Vector3 indent2 = new Vector3();
    /// <summary>
    /// Current door indent, computed in AnimateOpen from the stage's start and end indents.
    /// </summary>
    float indentDiff;

    /// <summary>
    /// Arc control points and debug segment widths, rebuilt every AnimateOpen call.
    /// </summary>
    Vector2[] pts1;
    Vector2[] pts2;
    float x1;
    float x2;
}
