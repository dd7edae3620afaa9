/*
 * Moves one agent, either a GameObject or a particle, by summing simple steering forces each
 * frame. Callers switch behaviors with the On and Off methods, which keep a list of delegates in
 * func. Update refreshes position, targetPos and groupPositions, invokes every delegate in list
 * order and passes the sum to applyForce. applyForce restricts that force to a plane or box, turns
 * it into this frame's displacement and moves position, bouncing off bounds when asked. The
 * behaviors share position, velocity, targetPos and the scratch field funcForce, and several
 * rewrite targetPos, so their order in func changes what later ones see. The CorrectCollision
 * overloads let the caller push the agent back after a contact.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Behaviors.Steering
{
    /// <summary>
    /// One instance drives one agent, and position is its working position in both constructors;
    /// nothing in this class writes position back to a transform, so the caller copies it out after
    /// Update.
    /// </summary>
    public class SteeringBehaviors
    {
        //MOVEMENT CLASS - Controls movement for any object it is attached to.
        public class PointCharge
        {
            /// <summary>
            /// A fixed point and a signed integer charge, read by CoulombsLaw as one source in
            /// coulombsDictionary.
            /// </summary>
            public Vector3 pt;
            public int charge;

            public PointCharge(Vector3 pt, int charge)
            {
                this.pt = pt;
                this.charge = charge;
            }
        }

        /// <summary>
        /// Stays null for particle agents; Update, Wander and ObstacleAvoidance branch on or depend
        /// on it.
        /// </summary>
        private GameObject gameObject = null;
        private ParticleSystem.Particle particle = new ParticleSystem.Particle();
        /// <summary>
        /// gGroup and pGroup are alternative neighbor sources, and gGroup wins when both are set;
        /// Update copies their positions into groupPositions, which Seperation and Cohesion read.
        /// </summary>
        public GameObject[] gGroup = null;
        public ParticleSystem.Particle[] pGroup = null;
        public Vector3[] groupPositions = null;
        /// <summary>
        /// The Gravitation and Repultion loops read Length directly, so these arrays must be
        /// non-null while their behavior is on.
        /// </summary>
        public Vector3[] gravitationPositions = null;
        public Vector3[] repultionPositions = null;
        /// <summary>
        /// For GameObject agents this is resynced from the transform at the start of every Update;
        /// for particles only applyForce and CorrectCollision change it.
        /// </summary>
        public Vector3 position;
        /// <summary>
        /// A list of PointCharge sources, each applied by CoulombsLaw every frame; the 20 is only
        /// the initial capacity.
        /// </summary>
        public List<PointCharge> coulombsDictionary = new List<PointCharge>(20);
        /// <summary>
        /// Multiplied by each PointCharge charge in CoulombsLaw; a positive product pushes the
        /// agent away and a negative one pulls it in.
        /// </summary>
        public int charge;//Defualt lead is 5 default follower is 1 per follower in y direction. 
        /// <summary>
        /// Speed scale for Seek and Flee and the cap in Arrive; both constructors set it to the
        /// length of (1,1,1), about 1.732.
        /// </summary>
        public float maxForce;
        /// <summary>
        /// Holds this frame's sum; before it is cleared the previous sum moves to oldSteeringForce,
        /// which Wander uses as a heading for particle agents and ObstacleAvoidance uses to
        /// lengthen its probe.
        /// </summary>
        private Vector3 steeringForce;
        private Vector3 oldSteeringForce;
        /// <summary>
        /// Read by Seek, Flee and Arrive; Persuit, Evade and Wander overwrite it before calling
        /// them, and the new value stays for behaviors later in func this frame, since Update
        /// restores it only when target is set.
        /// </summary>
        public Vector3 targetPos; //What position to move to / away from.
        public GameObject target; //What position to move to / away from.
        /// <summary>
        /// Returned unchanged by SeekOtherVelocity, so whatever the caller stores here is added to
        /// the force as is.
        /// </summary>
        public Vector3 otherVelocity; //What position to move to / away from.
        /// <summary>
        /// applyForce checks these in the order XY, XZ, YZ, and only the first true flag zeroes its
        /// off-plane axis.
        /// </summary>
        public bool XY2D = false;
        public bool XZ2D = false;
        public bool YZ2D = false;
        /// <summary>
        /// Enables the fixed box of minX to maxZ in applyForce, which blocks pushes further outward
        /// but never moves an agent back inside.
        /// </summary>
        public bool useConstraints = false;
        /// <summary>
        /// Enables bouncing off minimumBounds and maximumBounds, which are the zero vector until
        /// DefineBounds is called.
        /// </summary>
        public bool useBounds = false;
        private Vector3 minimumBounds;
        private Vector3 maximumBounds;
        private bool weightedSumOn = false;
        private bool weightedTruncatedPrioritizationOn = false;
        private bool prioritizedDitheringOn = false;

        //Temporary constraints for now.
        private float minX = -40f; 
        /// <summary>
        /// These limits, with minX above, are read only when useConstraints is set.
        /// </summary>
        private float maxX = 40f;
        private float minY = -40f;
        private float maxY = 40f;
        private float minZ = -40f;
        private float maxZ = 40f;

        //seek order, like func in avaliable steering behaviors. 
        public int seekOrder;
        public int fleeOrder;
        public int persuitOrder;
        public int evadeOrder;
        public int arriveOrder;
        public int interposeOrder;
        public int wanderOrder;
        public int obstacleAvoidanceOrder;
        public int wallAvoidanceOrder;
        public int hideOrder;
        public int offsetPersuitOrder;
        public int cohesionOrder;
        public int seperationOrder;
        public int alignmentOrder;
        public int gravitationOrder;
        public int[] steeringOrder; //order for calculations for prioritized dithering. 
        private List<int> orderHolder;

        private float mass;
        /// <summary>
        /// Not a per-second rate: applyForce replaces it each frame with force times
        /// Time.deltaTime, the displacement applied this frame. Arrive and the CorrectCollision
        /// overloads use it in that sense.
        /// </summary>
        public Vector3 velocity; //Current velocity
        /// <summary>
        /// Starts as a random unit vector and is jittered, renormalized and rescaled on every
        /// Wander call, so it carries a direction from frame to frame.
        /// </summary>
        private Vector3 wanderTarget; //Wandering target
        /// <summary>
        /// Added to wanderTarget on each Wander call; WanderOffset copies targetPos into it.
        /// </summary>
        private Vector3 wanderOffset; //Offset to wander
        private Deceleration deceleration;

        /// <summary>
        /// The numeric values 1 to 3 are used directly: Arrive divides by value times 0.3 and
        /// Gravitation and Repultion scale by 4 minus the value, so fast gives the strongest
        /// response in both.
        /// </summary>
        private enum Deceleration
        {
            fast = 0x01,
            medium = 0x02,
            slow = 0x03
        };
        public ComputeShader repultion;

        //temp variables
        private Vector3 funcForce = new Vector3();
        /// <summary>
        /// funcForce above is scratch that each behavior clears or overwrites and returns; Vector3
        /// is a struct, so the caller gets a copy and a later behavior reusing funcForce cannot
        /// change a value already summed. diff and mag are scratch for CoulombsLaw.
        /// </summary>
        private Vector3 diff;
        private float mag;
        public SteeringBehaviors(GameObject obj)
        {
            // position stays at its default until the first Update copies the transform position;
            // the slow deceleration (3) makes Arrive gentler than for particles.
            gameObject = obj; //Object should have collider and rigid body. 
            velocity = Vector3.zero;
            wanderTarget = UnityEngine.Random.onUnitSphere;
            wanderOffset = Vector3.zero;
            maxForce = new Vector3(1f, 1f, 1f).magnitude;
            steeringForce = new Vector3(0, 0, 0);
            oldSteeringForce = new Vector3(0, 0, 0);
            steeringOrder = new int[1 + 14];
            orderHolder = new List<int>(1 + 14);
            // func starts empty, so until a toggle is called Update applies a zero force.
            func = new List<Func<Vector3>>();
            deceleration = Deceleration.slow;
        }
        //particle constructor.
        public SteeringBehaviors(ParticleSystem.Particle p)
        {
            // Only the particle's position is copied; gameObject stays null, so Update never
            // overwrites position and this object advances it from here on, while
            // ObstacleAvoidance, which reads gameObject, cannot run for such an agent.
            this.position  = p.position;
            velocity = Vector3.zero;
            wanderTarget = UnityEngine.Random.onUnitSphere;
            wanderOffset = Vector3.zero;
            maxForce = new Vector3(1f, 1f, 1f).magnitude;
            steeringForce = Vector3.zero;
            oldSteeringForce = Vector3.zero;
            steeringOrder = new int[1 + 14];
            orderHolder = new List<int>(1 + 14);
            deceleration = Deceleration.fast;
            func = new List<Func<Vector3>>();
        }

        public Vector3 MinimumBounds
        {
            get { return minimumBounds; }
        }

        public Vector3 MaximumBounds
        {
            get { return maximumBounds; }
        }


        /// <summary>
        /// Each entry is a bound method of this instance: On methods add one, Off methods remove it
        /// and WeightedTruncatedPrioritization calls them in list order. Setting a new list here
        /// bypasses the duplicate checks in the toggles.
        /// </summary>
        public List<Func<Vector3>> func { get; set; }

        /// <summary>
        /// Call once per frame: it first refreshes position, targetPos and groupPositions so every
        /// behavior sees this frame's state, then sums the active behaviors and moves position
        /// through applyForce.
        /// </summary>
        public void Update()
        {

            if (gameObject != null)
            {
                // Only GameObject agents resync here; particle agents keep the position applyForce
                // left last frame.
                position = gameObject.transform.position;
            }

            if (target != null)
                targetPos = target.transform.position;

            if (gGroup != null)
            {
                // The array is reallocated only when the length changes; a null entry in gGroup
                // keeps whatever its slot held before, which is the zero vector in a fresh array.
                if (groupPositions != null)
                {
                    if (groupPositions.Length != gGroup.Length)
                        groupPositions = new Vector3[gGroup.Length];

                }
                else
                {
                    groupPositions = new Vector3[gGroup.Length];
                }

                for (int i = 0; i < groupPositions.Length; i++)
                {

                    if (gGroup[i] != null)
                        groupPositions[i] = gGroup[i].transform.position;
                }
            }
            else if (pGroup != null)
            {
                // Allocated once from the first pGroup seen and never resized, so pGroup must keep
                // at least as many entries as groupPositions has.
                if (groupPositions == null)
                {
                    groupPositions = new Vector3[pGroup.Length];
                }

                for (int i = 0; i < groupPositions.Length; i++)
                {
                    groupPositions[i] = pGroup[i].position;
                }

            }

            // The summed force goes straight into applyForce with no cap on its length.
            applyForce(WeightedTruncatedPrioritization());
        }

        /// <summary>
        /// Filters the force by plane and constraints, turns it into this frame's displacement and
        /// advances position, bouncing off the bounds box when useBounds is set.
        /// </summary>
        private void applyForce(Vector3 force)
        {
            //The id think the better way to do this is by messing with max force, but i just want to test things out still.
            if (XY2D)
            {
                force = new Vector3(force.x, force.y, 0f);
            }
            else if (XZ2D)
            {
                force = new Vector3(force.x, 0f, force.z);
            }
            else if (YZ2D)
            {
                force = new Vector3(0f, force.y, force.z);
            }


            if (useConstraints)
            {
                // With position.x at 45 and force.x at 3 the x push is zeroed, while force.x at -3
                // passes so the agent can drift back; an agent already outside is not moved.
                if (position.x < minX && force.x < 0)
                {
                    force.x = 0f;
                }
                if (position.x > maxX && force.x > 0)
                {
                    force.x = 0f;
                }
                if (position.y < minY && force.y < 0)
                {
                    force.y = 0f;
                }
                if (position.y > maxY && force.y > 0)
                {
                    force.y = 0f;
                }
                if (position.z < minZ && force.z < 0)
                {
                    force.z = 0f;
                }
                if (position.z > maxZ && force.z > 0)
                {
                    force.z = 0f;
                }
            }


            // Force thus acts as a speed: a force of (2,0,0) at deltaTime 0.02 gives velocity
            // (0.04,0,0), and position moves that far this frame.
            velocity = force * Time.deltaTime;


            // For an axis whose next step would cross a bound, the overshoot is mirrored back
            // inside and that velocity component flips: with minimumBounds.x 0, position.x 0.2 and
            // velocity.x -0.5 the step lands at -0.3, distBack is 0.3, x becomes 0.3 and
            // velocity.x becomes 0.5. Landing exactly on a bound also counts as a bounce.
            if(useBounds) {
                // Records an x or y bounce so the last branch skips the plain move; the z branches
                // set position themselves and need no flag.
                bool bounced = false;
                if (position.x + velocity.x <= minimumBounds.x)
                {
                    float distBack = minimumBounds.x - (position.x + velocity.x);
                    position = new Vector3(minimumBounds.x + distBack, position.y + velocity.y, position.z + velocity.z);
                    velocity.x *= -1f;
                    bounced = true;
                }
                else if (position.x + velocity.x >= maximumBounds.x)
                {
                    float distBack = maximumBounds.x - (position.x + velocity.x);
                    position = new Vector3(maximumBounds.x + distBack, position.y + velocity.y, position.z + velocity.z);
                    velocity.x *= -1f;
                    bounced = true;
                }
                if (position.y + velocity.y <= minimumBounds.y)
                {
                    float distBack = minimumBounds.y - (position.y + velocity.y);
                    position = new Vector3(position.x + velocity.x, minimumBounds.y + distBack, position.z + velocity.z);
                    velocity.y *= -1f;
                    bounced = true;
                }
                else if (position.y + velocity.y >= maximumBounds.y)
                {
                    float distBack = maximumBounds.y - (position.y + velocity.y);
                    position = new Vector3(position.x + velocity.x, maximumBounds.y + distBack, position.z + velocity.z);
                    velocity.y *= -1f;
                    bounced = true;
                }
                if (position.z + velocity.z <= minimumBounds.z)
                {
                    float distBack = minimumBounds.z - (position.z + velocity.z);
                    position = new Vector3(position.x + velocity.x, position.y + velocity.y, minimumBounds.z + distBack);
                    velocity.z *= -1f;
                }
                else if (position.z + velocity.z >= maximumBounds.z)
                {
                    float distBack = maximumBounds.z - (position.z + velocity.z);
                    position = new Vector3(position.x + velocity.x, position.y + velocity.y, maximumBounds.z + distBack);
                    velocity.z *= -1f;
                }
                else if (!bounced)
                {
                  // Reached only when no axis bounced, so the plain step is applied once.
                  position += velocity;

                }
            }
            else
            {
                position += velocity;
            }
        }



        private Vector3 WeightedSum()
        {
            return new Vector3(0f, 0f, 0f);
        }

        private Vector3 PrioritizedDithering()
        {
            
            oldSteeringForce = steeringForce;
            steeringForce = Vector3.zero;


            float probSep = .7f;
            float probCoh = .8f;
            float probAli = .7f;
            float probFlee = .8f;
            float probObs = .9f;
            float probArrive = .8f;
            float probGrav = .9f;
            float probWan = .5f;

            for (int i = 0; i < steeringOrder.Length; i++)
            {
                if (steeringOrder[i] == seekOrder && seekOrder != 0) //is noperative
                {
                    if (UnityEngine.Random.Range(0f, 1f) > probAli)
                    {
                        steeringForce += Seek() * 0.9f / probAli;
                        if (steeringForce != Vector3.zero)
                        {
                            return steeringForce;
                        }
                    }
                }
                else if (steeringOrder[i] == fleeOrder && fleeOrder != 0) //is noperative
                {
                    if (UnityEngine.Random.Range(0f, 1f) > probFlee)
                    {
                        steeringForce += Flee() * 0.9f / probFlee;
                        if (steeringForce != Vector3.zero)
                        {
                            return steeringForce;
                        }
                    }
                }
                else if (steeringOrder[i] == arriveOrder  && arriveOrder != 0) //is noperative
                {
                    if (UnityEngine.Random.Range(0f, 1f) > probArrive)
                    {
                        steeringForce += Arrive() * 0.9f / probArrive;
                        if (steeringForce != Vector3.zero)
                        {
                            return steeringForce;
                        }
                    }
                }
                else if (steeringOrder[i] == seperationOrder && seperationOrder != 0) //check if op 
                {
                    if (UnityEngine.Random.Range(0f, 1f) > probSep)
                    {
                        steeringForce += Seperation() * 0.9f / probSep;
                        if (steeringForce != Vector3.zero)
                        {
                            return steeringForce;
                        }
                    }
                }
                else if (steeringOrder[i] == cohesionOrder && cohesionOrder != 0) //is noperative
                {
                    if (UnityEngine.Random.Range(0f, 1f) > probCoh)
                    {
                        steeringForce += Cohesion() * 0.9f / probCoh;
                        if (steeringForce != Vector3.zero)
                        {
                            return steeringForce;
                        }
                    }
                }
                else if (steeringOrder[i] == obstacleAvoidanceOrder && obstacleAvoidanceOrder != 0) //is noperative
                {
                    if (UnityEngine.Random.Range(0f, 1f) > probObs)
                    {
                        steeringForce += ObstacleAvoidance() * 0.9f / probObs;
                        if (steeringForce != Vector3.zero)
                        {
                            return steeringForce;
                        }
                    }
                }
                else if (steeringOrder[i] == gravitationOrder && gravitationOrder != 0) //is noperative
                {
                    if (UnityEngine.Random.Range(0f, 1f) > probGrav)
                    {
                        steeringForce += Gravitation() * 0.9f / probGrav;
                        if (steeringForce != Vector3.zero)
                        {
                            return steeringForce;
                        }
                    }
                }
                else if (steeringOrder[i] == wanderOrder && wanderOrder != 0) //is noperative
                {
                    if (UnityEngine.Random.Range(0f, 1f) > probWan)
                    {
                        steeringForce += Wander() * 0.9f / probWan;
                        if (steeringForce != Vector3.zero)
                        {
                            return steeringForce;
                        }
                    }
                }
            }

            return steeringForce;
        }

        /// <summary>
        /// Adds every active behavior's force at full weight in func order, after keeping the
        /// previous frame's total in oldSteeringForce.
        /// </summary>
        private Vector3 WeightedTruncatedPrioritization()
        {
            oldSteeringForce = steeringForce;
            steeringForce = Vector3.zero;
            for (int i = 0; i < func.Count; i++)
            {
                steeringForce += func[i](); //invokes all the done functions, but function decides AMOUNT of force. 
            }
            return steeringForce;
        }

        private bool AccumulateForce(Vector3 forceToAdd)
        {
            float magSoFar = steeringForce.magnitude;
            float magRemain = maxForce - magSoFar;
            if (magRemain <= 0)
                return false;

            float magToAdd = forceToAdd.magnitude;
            if (magToAdd < magRemain)
            {
               steeringForce += forceToAdd;
            }
            else
            {
                  steeringForce += (Vector3.Normalize(forceToAdd) * magRemain);
            }
            return true;
        }

        private Vector3 OffsetPersuit()
        {
            funcForce = Vector3.zero;
            return funcForce;
        }

        /// <summary>
        /// Forces object to another position so they do not intersect, vaguely, they don't have perfect Collision.
        /// </summary>
        /// <returns></returns>
        private Vector3 Seperation()
        {
            // Only neighbors closer than 0.1 push, each with its unit direction away divided by
            // the distance, so the push is 1/d: a neighbor at 0.05 gives 20. A neighbor at exactly
            // the same position, such as this agent's own entry if the group lists it, is skipped,
            // which also avoids a division by zero.
            funcForce = Vector3.zero;
            
            // With no group set the result is zero.
            if(groupPositions != null)
            {
                for (int i = 0; i < groupPositions.Length; i++)
                {
                    if (position != groupPositions[i])
                    {
                        Vector3 toAgent = position - groupPositions[i];


                        if (toAgent.magnitude < .1f)
                        {
                            funcForce += Vector3.Normalize(toAgent) / toAgent.magnitude;
                        }
                    }
                }
            }


            return funcForce;
        }


        private Vector3 OverlapSeperation()
        {
            // Same 1/d push as Seperation, but neighbors come from physics colliders within 0.1 of
            // position; a collider whose transform sits exactly at position, such as the agent's
            // own, is left out.
            funcForce = Vector3.zero;
            Collider[] cols = Physics.OverlapSphere(position, .1f);

            for (int i = 0; i < cols.Length; i++)
            {
                if (cols[i].transform.position != position)
                {
                    Vector3 toAgent = position - cols[i].transform.position;
                    funcForce += Vector3.Normalize(toAgent) / toAgent.magnitude;
                }
            }
            return funcForce;
        }
        /// <summary>
        /// Averages headings for group and position of perceived groups. 
        /// </summary>
        /// <returns></returns>
        private Vector3 Alignment()
        {
            Vector3 deltaSteering = Vector3.zero;
            return deltaSteering;
        }

        /// <summary>
        /// Steers Agent towards the average position of it's perceived group;
        /// </summary>
        private Vector3 Cohesion()
        {
            // Averages all groupPositions, including slots left by null gGroup entries, and
            // arrives at that centroid only when it is more than 3.5 away. groupPositions must be
            // non-null; an empty array makes the average NaN, the distance test then fails and the
            // result is zero.
            Vector3 deltaSteering = Vector3.zero;
            funcForce = Vector3.zero;

            int hitCount = 0;
            
            for (int i = 0; i < groupPositions.Length; i++) {
                deltaSteering += groupPositions[i];
                hitCount++;
            }

            deltaSteering /= hitCount;

            
            if (Vector3.Distance(position, deltaSteering) > 3.5f)
            {
                // targetPos is borrowed for Arrive and put back, so Seek or Flee later in func
                // still see the real target.
                Vector3 savedTarget = targetPos;
                targetPos = deltaSteering;
                funcForce = Arrive();
                targetPos = savedTarget;
            }


            return funcForce;
        }

        //relagate all 14 steering options as functions.
        private Vector3 Seek()
        {
            // Full-speed pull of length maxForce toward targetPos; Vector3.Normalize returns zero
            // for a near-zero vector, so an agent on its target gets no force.
            funcForce = Vector3.Normalize(targetPos - position) * maxForce;

            return funcForce;
        }
        private Vector3 SeekVelocity()
        {
            // Keeps going in the current direction of travel at maxForce; zero velocity yields
            // zero.
            funcForce = Vector3.Normalize(velocity) * maxForce;

            return funcForce;
        }
        private Vector3 SeekOtherVelocity()
        {
            funcForce = otherVelocity;
            return funcForce;
        }
        private Vector3 Flee()
        {
            // Mirror of Seek: maxForce directly away from targetPos.
            funcForce = Vector3.Normalize(position - targetPos) * maxForce; //not even needed.
            // On top of targetPos the direction is zero, so a random push is used; its components
            // come from Random.value, so it always points into the positive octant and its length
            // is at most about 1.73 times maxForce.
            if(funcForce == Vector3.zero)
            {
                funcForce = new Vector3(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value) * maxForce;
            }
            return funcForce;
        }
        private Vector3 Persuit()
        {

            // lookAheadTime is the distance over maxForce plus the target's Rigidbody speed: for
            // distance 10, maxForce 1.732 and speed 3 it is about 2.11, so the aim point lies 2.11
            // times the target's velocity ahead. target must be set and carry a Rigidbody.
            float lookAheadTime = (target.transform.position - position).magnitude / (maxForce + target.GetComponent<Rigidbody>().velocity.magnitude);

            // This write to targetPos persists, so Seek, Flee or Arrive later in func this frame
            // aim at the predicted point too.
            targetPos = target.transform.position + target.GetComponent<Rigidbody>().velocity * lookAheadTime;

            return Seek();
        }

        private Vector3 Evade()
        {

            // Same prediction as Persuit, then flees the predicted point; it needs the same target
            // with a Rigidbody.
            float lookAheadTime = (target.transform.position - position).magnitude / (maxForce + target.GetComponent<Rigidbody>().velocity.magnitude);

            targetPos = target.transform.position + target.GetComponent<Rigidbody>().velocity * lookAheadTime;

            return Flee();
        }
        private Vector3 Arrive()  //potentially not even needed.
        {

            // Within 10 units the desired speed is dist over (deceleration value times 0.3),
            // capped at maxForce: for slow (3) the divisor is 0.9, so at dist 0.45 the speed is
            // 0.5. Beyond that it falls back to full-speed Seek.
            float dist = Vector3.Distance(position, targetPos);
            float decelerationTweaker = 0.3f;

            if (dist < 10)
            {
                float rSpeed = dist / ((int)deceleration * decelerationTweaker);

                if (rSpeed > maxForce)
                    rSpeed = maxForce;

                funcForce = dist > 0f ? (targetPos - position) * rSpeed / dist : Vector3.zero;

                // Subtracting velocity, this frame's displacement, takes off what the agent is
                // already moving.
                return funcForce - velocity;
            }
            else if (dist >= 10)
            {
                return Seek();
            }
            else
            {
                // Reached only when dist is NaN, since both comparisons above are then false.
                return Vector3.zero;
            }


        }


        /// <summary>
        /// For each point charge diff points from the charge to the agent, so a positive product
        /// pushes away and a negative one pulls in, with strength q1*q2/3 over distance squared. At
        /// distance 2 with charges 5 and 1 the push is about 0.417; with 5 and -1 the pull is
        /// 1.667/(4+4), about 0.208, since attraction adds 4 to the denominator and so stays finite
        /// as distance shrinks.
        /// </summary>
        private Vector3 CoulombsLaw()
        {
            funcForce = Vector3.zero;
            for (int i = 0; i < coulombsDictionary.Count; i++)
            {

                diff = position - coulombsDictionary[i].pt;
                mag = diff.magnitude;

                if (mag != 0)
                {
                    
                    // Mathf.Sign returns 1 for zero, so a zero product takes the repulsive branch,
                    // where it adds nothing.
                    if (Mathf.Sign(charge * coulombsDictionary[i].charge) == -1)
                    {
                        funcForce += ((charge * coulombsDictionary[i].charge / 3f) * (diff / mag)) / ((mag * mag)+2*2);
                    }
                    else
                    {
                        funcForce += ((charge * coulombsDictionary[i].charge / 3f) * (diff / mag)) / (mag * mag);
                    }
                }
                else
                {
                    // On top of the charge diff is zero, so this adds nothing whatever the
                    // charges.
                    funcForce += ((charge * coulombsDictionary[i].charge / 3) * (diff));
                }
            }

        
            return funcForce;
        }

        private Vector3 Gravitation()
        {
            // Pulls toward each point with strength (4 minus the deceleration value) over
            // distance: slow (3) gives 1/d and fast (1) gives 3/d, so a point 2 away pulls a slow
            // agent with 0.5.
            funcForce = Vector3.zero;
            for (int i = 0; i < gravitationPositions.Length; i++)
            {
                Vector3 dist = gravitationPositions[i] - position;
                float rSpeed = (4 - (float)deceleration) / dist.magnitude; //redirects approach
                funcForce += (dist * rSpeed) / dist.magnitude; //we really wanted to redirect approach.
            }
            return funcForce;
        }
    

        private Vector3 Repultion()
        {
            // Same strength as Gravitation but pushing away; a point exactly on the agent has zero
            // dist and adds nothing.
            funcForce = Vector3.zero;
            for (int i = 0; i < repultionPositions.Length; i++)
            {
                Vector3 dist = repultionPositions[i] - position;
                float rSpeed = (4 - (float)deceleration) / dist.magnitude;
                if (dist.magnitude != 0)
                {
                    funcForce -= (dist * rSpeed) / dist.magnitude;
                }
                else
                {
                    funcForce -= dist;
                }
            }
            return funcForce;
        }

        private Vector3 Hide()
        {
            funcForce = Vector3.zero;
            return funcForce;
        }
        private Vector3 Interpose()
        {
            funcForce = Vector3.zero;
            return funcForce;

        }

        private Vector3 Wander()
        {
            // Jitters wanderTarget by up to 0.65 per axis, renormalizes it to a random length from
            // 1 to 5, adds wanderOffset, then projects a random 10 to 100 units ahead and seeks
            // that point, leaving it in targetPos.
            float targetScale = .65f; //how much you wanna randomize w/e.
            float rand = UnityEngine.Random.Range(1f, 5f); //make it good punch.
            float dist = UnityEngine.Random.Range(10f, 100f);
            wanderTarget += new Vector3(targetScale * UnityEngine.Random.Range(-1f,1f), 
                targetScale * UnityEngine.Random.Range(-1f, 1f),
                targetScale * UnityEngine.Random.Range(-1f, 1f)); //Wander off randomly.

            wanderTarget.Normalize();
            wanderTarget *= rand; //how big you want wander to go. 
            wanderTarget += wanderOffset;

            if (gameObject != null)
            {
                targetPos = wanderTarget + dist * gameObject.transform.forward; //adds randomness to the direction iteself selected.
                return Seek(); //Seeks toward the newly offset Target.
            }
            else {
                // Particle agents have no forward vector, so the last frame's steering direction
                // is used; on the first frame that is zero and the aim is wanderTarget alone.
                targetPos = wanderTarget + dist * oldSteeringForce.normalized;
                return Seek(); //Seeks toward the newly offset Target.
            }
        }


        /// <summary>
        /// Needs a GameObject agent with a SphereCollider. The probe grows with last frame's
        /// steering: radius 0.5 and oldSteeringForce at maxForce give 0.25 + 0.5 = 0.75, swept by a
        /// sphere of twice the radius along transform.forward.
        /// </summary>
        private Vector3 ObstacleAvoidance()
        {
            // Get the sphere collider of the agent
            SphereCollider agentCollider = gameObject.GetComponent<SphereCollider>();

            // Define how much distance is needed for a "safe" heading in the direction of x
            float safeDistance = agentCollider.radius / 2 + (oldSteeringForce.magnitude / maxForce * agentCollider.radius);

            // "Safe Heading" refers to a direction without any obstacles
            Vector3 safeHeading = Vector3.zero;

            // Perform SphereCast in the direction of the agent's current x direction
            RaycastHit[] hits = Physics.SphereCastAll(gameObject.transform.localPosition, agentCollider.radius * 2, gameObject.transform.forward, safeDistance);
            // Iterate through hits to apply avoidance force
            for (int i = 0; i < hits.Length; i++)
            {
                // Hits on the agent's own collider are ignored.
                if (hits[i].collider.gameObject != gameObject && hits[i].transform.position != targetPos) //Without targetPos condition, wander keeps going off. Most likely causing issues elsewhere, but works for now. 
                {
                    // If the collider is very close, treat it as an immediate obstacle
                    if (Vector3.Distance(gameObject.transform.position, hits[i].transform.position) <= agentCollider.radius + 0.1f) //0.1f used to be necesssary cause objects getting too close :(
                    {
                        // An obstacle within radius plus 0.1 pushes by the full world-space offset
                        // from it to the agent.
                        safeHeading += gameObject.transform.position - hits[i].transform.position;
                    }
                    else
                    {
                        // Otherwise, calculate avoidance based on distance
                        Vector3 pointHere = gameObject.transform.worldToLocalMatrix.MultiplyPoint(hits[i].transform.position);
                        // multiplier falls from 0.1 for a hit at local z 0 to 0 at the probe's
                        // end: with safeDistance 0.75 and z 0.375 it is 0.05.
                        float multiplier = (safeDistance - pointHere.z) / safeDistance * .1f;
                        safeHeading.x += 1 / (gameObject.transform.localPosition.x - pointHere.x) * multiplier;
                        // A zero y offset would divide by zero, so the y term is set to zero
                        // instead, which also discards y added by earlier hits.
                        if (gameObject.transform.localPosition.y - pointHere.y == 0f)
                            safeHeading.y = 0;
                        else
                            safeHeading.y += 1 / (gameObject.transform.localPosition.y - pointHere.y) * multiplier;
                        const float deltaZ = 0.00001f;
                        // The z term uses the fixed 0.00001 scale rather than multiplier, so it
                        // stays tiny.
                        safeHeading.z += 1 / (gameObject.transform.localPosition.z - pointHere.z) * deltaZ;
                    }
                }
            }

            // safeHeading was built on local axes; MultiplyVector maps it to world space with
            // rotation and scale but no translation.
            return gameObject.transform.localToWorldMatrix.MultiplyVector(safeHeading);
        }

        
        private Vector3 WallAvoidance()
        {

            funcForce = Vector3.zero;
            return funcForce;
        }

        //Toggles
        public void setMaxForce(float force)
        {
            maxForce = force;
        }

       

        /// <summary>
        /// Sets the box applyForce bounces off when useBounds is on; minBounds is taken as the
        /// lower corner on every axis.
        /// </summary>
        public void DefineBounds(Vector3 minBounds, Vector3 maxBounds)
        {
            minimumBounds = minBounds;
            maximumBounds = maxBounds;
        }

        /// <summary>
        /// Contains compares delegates by target and method, so a second SeekOn is a no-op. Only
        /// Seek records its place: seekOrder becomes the list length just after adding, and SeekOff
        /// or AllOff reset it to 0; the other toggles leave their order fields alone.
        /// </summary>
        public void SeekOn()
        {
            if (func.Contains(Seek) == false)
            {
                func.Add(Seek);
                seekOrder = func.Count; //This would always add at the end of the list.
            }

        }

        public void SeekOff()
        {
            if (func.Contains(Seek))
            {
                func.Remove(Seek);
                seekOrder = 0;
            }
        }

        /// <summary>
        /// The toggles below follow one pattern: add once if absent, remove only if present. Add
        /// order sets run order, which matters when a behavior rewrites targetPos.
        /// </summary>
        public void SeekVelocityOn()
        {
            if (func.Contains(SeekVelocity) == false)
            {
                func.Add(SeekVelocity);
            }

        }

        public void SeekVelocityOff()
        {
            if (func.Contains(SeekVelocity))
                func.Remove(SeekVelocity);
        }

        public void SeekOtherVelocityOn()
        {
            if (func.Contains(SeekOtherVelocity) == false)
            {
                func.Add(SeekOtherVelocity);
            }

        }

        public void SeekOtherVelocityOff()
        {
            if (func.Contains(SeekOtherVelocity))
                func.Remove(SeekOtherVelocity);
        }

        public void FleeOn()
        {
            if (func.Contains(Flee) == false)
            {
                func.Add(Flee);
            }

        }

        public void FleeOff()
        {
            if (func.Contains(Flee))
                func.Remove(Flee);
        }

        public void PersuitOn()
        {
            if (func.Contains(Persuit) == false)
            {
                func.Add(Persuit);
            }

        }

        public void PersuitOff()
        {
            if (func.Contains(Persuit))
                func.Remove(Persuit);
        }

        public void EvadeOn()
        {
            if (func.Contains(Evade) == false)
            {
                func.Add(Evade);
            }

        }

        public void EvadeOff()
        {
            if (func.Contains(Evade))
                func.Remove(Evade);
        }

        public void ArriveOn()
        {
            if (func.Contains(Arrive) == false)
            {
                func.Add(Arrive);
            }

        }

        public void ArriveOff()
        {
            if (func.Contains(Arrive))
                func.Remove(Arrive);
        }


        public void CoulombsLawOn()
        {
            if (func.Contains(CoulombsLaw) == false)
            {
                func.Add(CoulombsLaw);
            }

        }

        public void CoulombsLawOff()
        {
            if (func.Contains(CoulombsLaw))
                func.Remove(CoulombsLaw);
        }

        public void GravitationOn()
        {
            if (func.Contains(Gravitation) == false)
            {
                func.Add(Gravitation);
            }

        }

        public void GravitationOff()
        {
            if (func.Contains(Gravitation))
                func.Remove(Gravitation);
        }

        public void RepultionOn()
        {
            if (func.Contains(Repultion) == false)
            {
                func.Add(Repultion);
            }

        }

        public void RepultionOff()
        {
            if (func.Contains(Repultion))
                func.Remove(Repultion);
        }

        public void InterposeOn()
        {
            if (func.Contains(Interpose) == false)
            {
                func.Add(Interpose);
            }

        }

        public void InterposeOff()
        {
            if (func.Contains(Interpose))
                func.Remove(Interpose);
        }

        public void WanderOn()
        {
            if (func.Contains(Wander) == false)
            {
                func.Add(Wander);
            }

        }

        public void WanderOff()
        {
            if (func.Contains(Wander))
                func.Remove(Wander);
        }

        public void ObstacleAvoidanceOn()
        {
            if (func.Contains(ObstacleAvoidance) == false)
            {
                func.Add(ObstacleAvoidance);
            }

        }

        public void ObstacleAvoidanceOff()
        {
            if (func.Contains(ObstacleAvoidance))
                func.Remove(ObstacleAvoidance);
        }

        public void WallAvoidanceOn()
        {
            if (func.Contains(WallAvoidance) == false)
            {
                func.Add(WallAvoidance);
            }

        }

        public void WallAvoidanceOff()
        {
            if (func.Contains(WallAvoidance))
                func.Remove(WallAvoidance);
        }

        public void HideOn()
        {
            if (func.Contains(Hide) == false)
            {
                func.Add(Hide);
            }

        }

        public void HideOff()
        {
            if (func.Contains(Hide))
                func.Remove(Hide);
        }

        public void OffsetPersuitOn()
        {
            if (func.Contains(OffsetPersuit) == false)
            {
                func.Add(OffsetPersuit);
            }

        }

        public void OffsetPersuitOff()
        {
            if (func.Contains(OffsetPersuit))
                func.Remove(OffsetPersuit);
        }

        public void CohesionOn()
        {
            if (func.Contains(Cohesion) == false)
            {
                func.Add(Cohesion);
            }

        }

        public void CohesionOff()
        {
            if (func.Contains(Cohesion))
                func.Remove(Cohesion);
        }

        public void SeperationOn()
        {
            if (func.Contains(Seperation) == false)
            {
                func.Add(Seperation);
            }

        }

        public void SeperationOff()
        {
            if (func.Contains(Seperation))
                func.Remove(Seperation);
        }

        public void OverlapSeperationOn()
        {
            if (func.Contains(OverlapSeperation) == false)
            {
                func.Add(OverlapSeperation);
            }

        }

        public void OverlapSeperationOff()
        {
            if (func.Contains(OverlapSeperation))
                func.Remove(OverlapSeperation);
        }

        public void AlignmentOn()
        {
            if (func.Contains(Alignment) == false)
            {
                func.Add(Alignment);
            }

        }

        public void AlignmentOff()
        {
            if (func.Contains(Alignment))
                func.Remove(Alignment);
        }

        /// <summary>
        /// With func empty Update applies a zero force, so the agent stays put until a toggle is
        /// turned back on.
        /// </summary>
        public void AllOff()
        {
            func.Clear();
            seekOrder = 0;
        }

        public bool HasFlee()
        {
            // True while Flee is in func.
            return func.Contains(Flee);

        }

        public void WanderOffset()
        {

            // Copies the current targetPos, which Wander itself may have written last, into
            // wanderOffset, biasing later wander points.
            wanderOffset = targetPos;

        }

        /// <summary>
        /// Undoes this frame's step and replays it along the reflected velocity: velocity
        /// (0.1,-0.2,0) against normal (0,1,0) becomes (0.1,0.2,0), so position shifts by
        /// (0,0.4,0). Vector3.Reflect expects a unit normal.
        /// </summary>
        public void CorrectCollision(Vector3 normal) //'better' math = moves in reflected direction, and moves back by original velocity + new velocity.
        {
            Debug.Log(normal);
            Debug.Log("" + velocity.x + ", " + velocity.y);

            Vector3 momentum = velocity;
            velocity = Vector3.Reflect(velocity, normal);

            position -= momentum;
            position += velocity;

            Debug.Log("" + velocity.x + ", " + velocity.y);
        }

        /// <summary>
        /// Reflects velocity but only backs position out by the last step and the penetration
        /// depth; the reflected step is not applied here.
        /// </summary>
        public void CorrectCollision(Vector3 normal, Vector3 penetration)  //'better' math = moves in reflected direction, and moves back by original velocity + new velocity.
        {
            Vector3 momentum = velocity;
            velocity = Vector3.Reflect(velocity, normal);

            position -= momentum;
            position -= penetration;
  
        }

        /// <summary>
        /// As above, then moves by otherVelocity; this parameter hides the field of the same name,
        /// which is left unchanged.
        /// </summary>
        public void CorrectCollision(Vector3 normal, Vector3 penetration, Vector3 otherVelocity)  //'better' math = moves in reflected direction, and moves back by original velocity + new velocity.
        {
            Vector3 momentum = velocity;
            velocity = Vector3.Reflect(velocity, normal);

            position -= momentum;
            position -= penetration;
            position += otherVelocity;

        }

        /// <summary>
        /// Both agents reflect about the unit line between their positions and replay their last
        /// step along the new velocity; the other agent's fields are changed directly. If the
        /// positions coincide the normal is zero, Reflect returns each velocity unchanged and
        /// neither position moves.
        /// </summary>
        public void CorrectCollision(SteeringBehaviors other) 
        {
            Vector3 momentum = velocity;
            Vector3 normal = other.position - position;            
            normal = normal.normalized;
            velocity = Vector3.Reflect(velocity, normal);

            position -= momentum;
            position += velocity;



            momentum = other.velocity;
            other.velocity = Vector3.Reflect(other.velocity, normal);

            other.position -= momentum;
            other.position += other.velocity;

        }

        public Vector3[] GetBounds()
        {
            // A new two-element array, minimum first, so changing it does not move the bounds.
            return new Vector3[] {minimumBounds, maximumBounds };
        }
    }
}
