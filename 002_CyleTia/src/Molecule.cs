/*
 * Moves a molecule with steering behaviors inside a box. Lidocain gets one box over the whole
 * area, and other types get a left or right box chosen at Start by the side of x they are on.
 * Awake builds the boxes, the steering object and a sphere or capsule steering collider, and seeds
 * a random XY velocity. Each Update copies the transform into the steering object, rebuilds point
 * charges from charged neighbors within 2 units on layer 21, runs one steering step, refreshes the
 * collider and writes the position back.
 */
using UnityEngine;
using Behaviors.Steering;

public class Molecule : CellularObject {
    #region Variables

    //Molecule Identity
    public ParticleFactory.ParticleEnum type;
    public int charge;

    //Border
    public Vector3[,] bounds;

    //AI
    public SteeringBehaviors sBehavior;

    //Steering
    private Vector3 tempPosition;
    /// <summary>
    /// The sphere collider is used when both exist; with neither, steeringCollider stays null.
    /// </summary>
    private SphereCollider sCollider;
    private CapsuleCollider cCollider;
    public SteeringCollider steeringCollider;
    public ParticleContainer container;
    public string containerName;
    public bool useSteering;
    public Vector3 velocity;
    public bool beingPulled;
    private Molecule m;
    private int index;

    #endregion

    protected override void Awake() {
        if (type == ParticleFactory.ParticleEnum.Lidocain) {
            // Column 0 is a box's min corner and column 1 its max corner. Non-Lidocain boxes end
            // at x = -0.3 and start at x = 0.3, leaving a 0.6 gap around x = 0; z runs from -2 to
            // 2.
            bounds = new Vector3[,] {
                { new Vector3(SimulationManager.singleton.botLeftPos.x, SimulationManager.singleton.botLeftPos.y, -2f), new Vector3(SimulationManager.singleton.topRightPos.x, SimulationManager.singleton.topRightPos.y, 2f) }
            };
        }
        else {
            bounds = new Vector3[,] {
                { new Vector3(SimulationManager.singleton.botLeftPos.x, SimulationManager.singleton.botLeftPos.y, -2f), new Vector3(-0.3f, SimulationManager.singleton.topLeftPos.y, 2f) },
                { new Vector3(0.3f, SimulationManager.singleton.botRightPos.y, -2f), new Vector3(SimulationManager.singleton.topRightPos.x, SimulationManager.singleton.topRightPos.y, 2f) }
            };
        }
        useSteering = true;
        sBehavior = new SteeringBehaviors(this.gameObject);
        sCollider = this.GetComponent<SphereCollider>();
        cCollider = this.GetComponent<CapsuleCollider>();
        if (sCollider != null) {
            steeringCollider = new SteeringSphereCollider(this.name, sBehavior, this.transform, this, sCollider);
        }
        else if (cCollider != null) {
            steeringCollider = new SteeringCapsuleCollider(this.name, this.transform, this, cCollider);
        }

        if (charge != 0) {
            sBehavior.charge = charge;
            // A neighbor counts only if it is on layer 21, within 2 units, has a Molecule
            // component and has a non-zero charge.
            Collider[] otherParticles = Physics.OverlapSphere(sBehavior.position, 2f, (1 << 21));
            for (int i = 0; i < otherParticles.Length; i++) {
                m = otherParticles[i].GetComponent<Molecule>();
                if (m != null) {
                    int checker = CompareCharge(charge, m.charge);
                    if (checker != 0) {
                        // Neighbors at one position share a point charge: +1 and then +2 at the
                        // same spot give one entry of +3.
                        if (sBehavior.coulombsDictionary.Exists(kvp => kvp.pt == m.transform.position)) {
                            index = sBehavior.coulombsDictionary.FindIndex(kvp => kvp.pt == m.transform.position);
                            sBehavior.coulombsDictionary[index].charge += m.charge;
                        }
                        else {
                            sBehavior.coulombsDictionary.Add(new SteeringBehaviors.PointCharge(m.transform.position, m.charge));
                        }
                    }
                }
            }
        }

        sBehavior.SeekVelocityOn();
        sBehavior.SeekOtherVelocityOn();
        if (charge != 0) {
            sBehavior.CoulombsLawOn();
        }

        sBehavior.useBounds = true;
        sBehavior.XY2D = true;

        // One step runs before the random velocity is set. The charges are cleared afterwards so
        // they don't carry into the first frame.
        sBehavior.Update();
        sBehavior.velocity = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0);

        tempPosition = sBehavior.position;
        transform.position = tempPosition;
        sBehavior.coulombsDictionary.Clear();
    }

    /// <summary>
    /// Returns -1 for like signs, 1 for opposite signs and 0 if either is zero: (3, 5) gives -1,
    /// and (2, -1) gives 1. Callers test only for non-zero, so both kinds of neighbor are kept.
    /// </summary>
    private int CompareCharge(int a, int b) {
        if (a == 0 || b == 0) {
            return 0;
        }
        else if ((a < 0 && b < 0) || (a > 0 && b > 0)) {
            return -1;
        }
        else {
            return 1;
        }
    }

    // Use this for initialization
    public override void Start () {
        if (sBehavior.coulombsDictionary != null) {
			sBehavior.coulombsDictionary.Clear ();
		}

        if (type != ParticleFactory.ParticleEnum.Lidocain) {
            // At x exactly 0, no box is set.
            if (transform.position.x < 0) {
                sBehavior.DefineBounds (bounds [0, 0], bounds [0, 1]);
            } else if (transform.position.x > 0) {
                sBehavior.DefineBounds (bounds [1, 0], bounds [1, 1]);
            }
        }
        else {
            sBehavior.DefineBounds (bounds [0, 0], bounds [0, 1]);
        }
    }
    
    protected void Update(){
        if(container != null){
            containerName = container.name;
        }
        tempPosition = transform.position;

        if(useSteering){
            
            // Neutral molecules skip both the charge scan and the collision correction.
            if(charge != 0){
                Collider[] otherParticles = Physics.OverlapSphere(sBehavior.position, 2f, (1 << 21));
                for(int i = 0; i < otherParticles.Length; i++){
                    Molecule m = otherParticles[i].GetComponent<Molecule>();
                    if(m != null){
                        int checker = CompareCharge(charge, m.charge);
                        if(checker != 0){
                            if(sBehavior.coulombsDictionary.Exists(kvp => kvp.pt == m.transform.position)){
                                index = sBehavior.coulombsDictionary.FindIndex(kvp => kvp.pt == m.transform.position);
                                sBehavior.coulombsDictionary[index].charge += m.charge;
                            }
                            else{
                                sBehavior.coulombsDictionary.Add(new SteeringBehaviors.PointCharge(m.transform.position, m.charge));
                            }
                        }
                        // Runs for any Molecule neighbor closer than 0.2, whatever its charge.
                        if(Vector3.Distance(m.transform.position, transform.position) < 0.2f){
                            sBehavior.CorrectCollision(m.sBehavior);
                        }
                    }
                }
            }
            
            sBehavior.position = tempPosition;
            // Frames with zero elapsed time, such as while time scale is zero, skip the step but
            // still write the position back.
            if(Time.deltaTime != 0){
                sBehavior.Update();
            }
            
            if(sCollider != null){
                steeringCollider.UpdateCollider(sCollider);
            }
            else if(cCollider != null){
                steeringCollider.UpdateCollider(cCollider);
            }
            
            velocity = sBehavior.velocity;
            tempPosition = sBehavior.position;
            transform.position = tempPosition;
            
            sBehavior.coulombsDictionary.Clear();
        }
	}

    //Will be checked when the membrane(s) under a molecule is/are destroyed and switch which membrane makes it
    //2nd collection of particles. We can use this for respawning.
    public void SwitchBound() {
		// Toggles between the left and right box by matching the current min corner; if neither
		// matches, the bounds stay as they are.
		if (sBehavior.GetBounds () [0] == bounds [0, 0]) {
			sBehavior.DefineBounds (bounds [1, 0], bounds [1, 1]);
		}
		else if (sBehavior.GetBounds () [0] == bounds [1, 0]) {
			sBehavior.DefineBounds (bounds [0, 0], bounds [0, 1]);	
		}
	}
}
