/*
 * Steers a molecule inside the space container's bounds. On each frame that the simulation is
 * neither paused nor soft-paused, it gathers point charges from nearby steering colliders, takes
 * one steering step and writes the result back with z fixed at 0. It then carries the molecule
 * along with any vesicle whose outside region is its region. It asks SimulationManager to respawn
 * the molecule when it ends up on the wrong side of a membrane bounding myRegion. myRegion must be
 * set before the first Update, since the membrane checks and OnDestroy both use it.
 */
using UnityEngine;
using System.Collections.Generic;
using Behaviors.Steering;

public class STMolecule : CellularObject
{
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
    public Transform transf;
    private SteeringCollider c;

    /// <summary>
    /// Backs onto c; Awake fills it with a sphere collider of the current radius.
    /// </summary>
    public SteeringCollider steeringCollider {
        get { return c; }
        set { c = value; }
    }

    public bool useSteering;
    public Vector3 velocity;
    public bool beingPulled;
    /// <summary>
    /// Read in Awake, when the steering collider is built, and by OnDrawGizmos.
    /// </summary>
    public float radius;
    public Region myRegion;

    private STMolecule m;
    private int index;
    private int checker;
    private bool pcExists;
    private Vesicle tempVesc;
    /// <summary>
    /// Scratch lists that are cleared and refilled every Update with the membranes having myRegion
    /// as their inside or outside region.
    /// </summary>
    private List<Membrane> insideMems = new List<Membrane>(3);
    private List<Membrane> outsideMems = new List<Membrane>(3);

    List<SteeringCollider> hits;
    #endregion

    #region Events

    public delegate void OnDestroyDelegate();

    public event OnDestroyDelegate OnDestroyEvent;

    #endregion

    protected override void Awake() {
        transf = transform;
        // A single box taken from the space container's two bound corners, used as min and max in
        // Start.
        bounds = new Vector3[,] { { SimulationManager.spaceContainer.bounds[0], SimulationManager.spaceContainer.bounds[1] } };
        useSteering = true;
        sBehavior = new SteeringBehaviors(this.gameObject);
        steeringCollider = new SteeringSphereCollider(this.name, sBehavior, transf, this, radius);

        sBehavior.charge = charge;
        sBehavior.SeekVelocityOn();
        if (charge != 0) {
            sBehavior.CoulombsLawOn();
        }

        sBehavior.useBounds = true;
        sBehavior.XY2D = true;

        sBehavior.Update();
        sBehavior.velocity = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0);

        tempPosition = sBehavior.position;
        // Z is pinned to 0 here and after every steering step.
        transf.position = new Vector3(tempPosition.x, tempPosition.y, 0);
        sBehavior.coulombsDictionary.Clear();

    }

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

    public override void Start()
    {
        if (sBehavior.coulombsDictionary != null)
        {
            sBehavior.coulombsDictionary.Clear();
        }

        sBehavior.DefineBounds(bounds[0, 0], bounds[0, 1]);
    }

    protected void Update()
    {
        
        if (!SimulationManager.singleton.paused && !SimulationManager.singleton.softPause)
        {

            tempPosition = transf.position;
            if (useSteering)
            {
                // Synced from the transform before steering, so moves made to the transform since
                // the last frame are kept.
                sBehavior.position = tempPosition;
                if (charge != 0)
                {

                    hits = ColliderRegionManager.singelton.OverlapSphere(steeringCollider, 2f);

                    for (int i = 0; i < hits.Count; i++)
                    {
                        pcExists = false;

                        // Exact type match: owners that are subclasses of STMolecule, or other
                        // kinds of objects, give no point charge.
                        if (hits[i].owner.GetType() == typeof(STMolecule))
                        {
                            m = (STMolecule)hits[i].owner;
                        }
                        else
                        {
                            m = null;
                        }

                        if (m != null)
                        {
                            checker = CompareCharge(charge, m.charge);
                            if (checker != 0)
                            {
                                // Merges neighbors at the same position into one point charge: +1
                                // and +2 at one spot give one entry of +3. pcExists is reset for
                                // each hit.
                                for (int j = 0; j < sBehavior.coulombsDictionary.Count; j++)
                                {
                                    if (sBehavior.coulombsDictionary[j].pt == m.transf.position)
                                    {

                                        sBehavior.coulombsDictionary[j].charge += m.charge;
                                        pcExists = true;
                                        break;

                                    }

                                }
                                if (!pcExists)
                                {
                                    sBehavior.coulombsDictionary.Add(new SteeringBehaviors.PointCharge(m.transf.position, m.charge));
                                }

                            }
                        }
                        
                    }

                }
                
                if (Time.deltaTime != 0)
                {
                    sBehavior.Update();
                }

                
                
                // Refreshed after the step so the collider follows the new position.
                steeringCollider.UpdateCollider();

                

                velocity = sBehavior.velocity;
                tempPosition = sBehavior.position;
                transf.position = new Vector3(tempPosition.x, tempPosition.y, 0);

                // Adds each matching vesicle's velocity to the position, so a molecule in a
                // vesicle's outside region drifts with it; two matching vesicles add both
                // velocities.
                for (int i = 0; i < SimulationManager.spaceContainer.vesicles.Count; i++)
                {
                    if (myRegion == SimulationManager.spaceContainer.vesicles[i].outsideRegion)
                    {
                        tempPosition += SimulationManager.spaceContainer.vesicles[i].sBehavior.velocity;
                        transf.position += SimulationManager.spaceContainer.vesicles[i].sBehavior.velocity; 
                    }
                }
                

                sBehavior.coulombsDictionary.Clear();

                insideMems.Clear();
                outsideMems.Clear();

                // A membrane whose inside and outside regions both equal myRegion goes only into
                // insideMems.
                for (int i = 0; i < SimulationManager.spaceContainer.membranes.Count; i++) {
                    if (SimulationManager.spaceContainer.membranes[i].insideRegion == myRegion) {
                        insideMems.Add(SimulationManager.spaceContainer.membranes[i]);
                    }
                    else if(SimulationManager.spaceContainer.membranes[i].outsideRegion == myRegion) {
                        outsideMems.Add(SimulationManager.spaceContainer.membranes[i]);
                    }
                }

                // The loops keep running after a Respawn call, so several membranes can each call
                // it in the same frame.
                for (int i = 0; i < insideMems.Count; i++) {
                    if (insideMems[i].GetType() != typeof(Vesicle)) {
                        // For straight membranes, the side test gives 1 or -1 for the two sides of
                        // the line from coEffs. flipInsideNormal swaps which side triggers a
                        // respawn.
                        if (insideMems[i].flipInsideNormal)
                        {
                            if (AdvancedMath.isPointOnAboveBelowLine(transf.position, insideMems[i].coEffs) == 1)
                            {
                                SimulationManager.singleton.Respawn(this);
                            }
                        }
                        else {
                            if (AdvancedMath.isPointOnAboveBelowLine(transf.position, insideMems[i].coEffs) == -1)
                            {
                                SimulationManager.singleton.Respawn(this);
                            }
                        }
                    }
                    else {
                        tempVesc = (Vesicle)(insideMems[i]);
                        // Respawns when the molecule is closer to the vesicle center than its
                        // radius: with radius 1, a distance of 0.5 respawns.
                        if(Vector3.Distance(transf.position, tempVesc.transf.position) < tempVesc.radius){
                            SimulationManager.singleton.Respawn(this);
                        }

                    }
                }

                for (int i = 0; i < outsideMems.Count; i++) {
                    if (outsideMems[i].GetType() != typeof(Vesicle)) {
                        if (outsideMems[i].flipInsideNormal)
                        {
                            // Outside membranes use the opposite sides from the inside checks.
                            if (AdvancedMath.isPointOnAboveBelowLine(transf.position, outsideMems[i].coEffs) == -1)
                            {
                                SimulationManager.singleton.Respawn(this);
                            }
                        }
                        else {
                            // On this side, Ach and GABA are kept instead of respawned.
                            if (AdvancedMath.isPointOnAboveBelowLine(transf.position, outsideMems[i].coEffs) == 1)
                            {
                                //The Ach molecule always requires contact with the post-synaptic membrane.
                                if (type != ParticleFactory.ParticleEnum.Ach && type != ParticleFactory.ParticleEnum.GABA)
                                {
                                    SimulationManager.singleton.Respawn(this);
                                }
                            }
                        }
                    }
                    else {
                        tempVesc = (Vesicle)(outsideMems[i]);
                        // For a vesicle bordering myRegion from outside, moving beyond its radius
                        // respawns the molecule.
                        if (Vector3.Distance(transf.position, tempVesc.transf.position) > tempVesc.radius)
                        {
                            SimulationManager.singleton.Respawn(this);
                        }

                    }
                }

            }

        }
        

    }

    //FOR DEBUG PURPOSES ONLY!!!!!!!!!!
    void OnDrawGizmos() {

        Gizmos.color = Color.red;
        // Draws the steering collider's sphere in red in the editor.
        Gizmos.DrawWireSphere(steeringCollider.center, radius);

    }

    /// <summary>
    /// Notifies subscribers before removing the molecule from myRegion.
    /// </summary>
    void OnDestroy() {
        if (OnDestroyEvent != null) OnDestroyEvent();
        myRegion.removeParticle(this);
    }

    /// <summary>
    /// Removes itself from OnDestroyEvent and takes the molecule out of myRegion.
    /// </summary>
    void DestroyMolecule() {
        
        OnDestroyEvent -= DestroyMolecule;
        myRegion.removeParticle(this);
    }
}
