/*
 * Keeps a physics particle moving with each velocity axis held inside a speed band, with a random
 * sign on each axis. When the particle is transporting and has a goal, its first collision with
 * anything not tagged transporter turns it kinematic. From then on Update moves it straight to the
 * goal until it comes within 0.1. EnterMembrane starts a purely horizontal run that lasts until
 * the next collision. Reset puts all of this state back to its initial values.
 */
using UnityEngine;

public class ParticleMotion : MonoBehaviour
{
    public GameObject goal;

    private float kinematicVelocity;
    private float minSpeed = 2f;
    private float maxSpeed = 4f;
    private float origMinSpeed = 2f;
    private float origMaxSpeed = 4f;
    private Rigidbody myRigidbody;

    public bool isTransporting = false;
    private bool aimedAtGoal = false;
    public bool hasArrivedAtTransporter = false;

    private bool justEnteredMembrane = false;

    void Awake()
    {
        myRigidbody = GetComponent<Rigidbody>();
        // Records the initial band of 2 to 4, so ResetToOrigSpeed can undo SetNewSpeed.
        origMinSpeed = minSpeed;
        origMaxSpeed = maxSpeed;
    }

    void OnEnable()
    {
        Reset();
        if (myRigidbody != null)
        {
            myRigidbody.velocity = new Vector3(RandomSpeed(), RandomSpeed(), 0);
        }
    }

    public void Reset()
    {
        goal = null;
        if (myRigidbody != null)
        {
            myRigidbody.isKinematic = false;
        }
        isTransporting = false;
        aimedAtGoal = false;
        hasArrivedAtTransporter = false;
        justEnteredMembrane = false;
        ResetToOrigSpeed();
    }

    public void SetNewSpeed(float min, float max)
    {
        minSpeed = min;
        maxSpeed = max;
    }

    public void ResetToOrigSpeed()
    {
        minSpeed = origMinSpeed;
        maxSpeed = origMaxSpeed;
    }

    public float RandomSpeed()
    {
        // A magnitude between minSpeed and maxSpeed with a random sign, such as -3.1 or 2.4 under
        // the default band.
        if (Random.Range(0, 2) == 0)
        {
            return Random.Range(minSpeed, maxSpeed);
        }
        else
        {
            return Random.Range(minSpeed, maxSpeed) * (-1);
        }
    }
    
    public void EnterMembrane(bool isMovingLeft)
    {
        // Set after Reset, which clears it, so the next Update keeps the horizontal path.
        Reset();
        justEnteredMembrane = true;
        if (isMovingLeft)
        {
            myRigidbody.velocity = new Vector3(-1 * maxSpeed, 0, 0);
        }
        else
        {
            myRigidbody.velocity = new Vector3(maxSpeed, 0, 0);
        }
    }

    void Update()
    {
        if (myRigidbody != null)
        {
            if (myRigidbody.isKinematic)
            {
                if (goal != null)
                {
                    if (isTransporting && aimedAtGoal)
                    {
                        // hasArrivedAtTransporter latches: once it is set, the particle stops
                        // moving, and only Reset clears the flag.
                        if (Vector3.Distance(transform.position, goal.transform.position) < 0.1f)
                        {
                            hasArrivedAtTransporter = true;
                        }

                        if (!hasArrivedAtTransporter)
                        {
                            transform.position = Vector3.MoveTowards(transform.position, goal.transform.position, Time.deltaTime * kinematicVelocity);
                        }
                    }
                }
            }
            else
            {
                KeepMoving();
            }
        }
    }

    private void KeepMoving()
    {
        // A velocity outside the band on x is replaced by a fresh random one. With a band of 2 to
        // 4, an x velocity of 1.5 or -5 is re-rolled, while -3 is kept.
        if (Mathf.Abs(myRigidbody.velocity.x) < minSpeed || Mathf.Abs(myRigidbody.velocity.x) > maxSpeed)
        {
            myRigidbody.velocity = new Vector3(RandomSpeed(), myRigidbody.velocity.y, 0);
        }

        // While justEnteredMembrane is set, y is not forced into the band, so the horizontal path
        // from EnterMembrane keeps its zero y velocity.
        if (!justEnteredMembrane)
        {
            if (Mathf.Abs(myRigidbody.velocity.y) < minSpeed || Mathf.Abs(myRigidbody.velocity.y) > maxSpeed)
            {
                myRigidbody.velocity = new Vector3(myRigidbody.velocity.x, RandomSpeed(), 0);
            }
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        justEnteredMembrane = false;
        if (isTransporting && !aimedAtGoal)
        {
            if (goal != null)
            {
                // Any object without the transporter tag triggers the switch. After this,
                // isKinematic stops physics from moving the particle, and Update's goal branch
                // takes over.
                if (collision.gameObject.tag != "transporter")
                {
                    aimedAtGoal = true;
                    myRigidbody.isKinematic = true;
                    if (Mathf.Abs(myRigidbody.velocity.x) > Mathf.Abs(myRigidbody.velocity.y))
                    {
                        kinematicVelocity = Mathf.Abs(myRigidbody.velocity.x);
                    }
                    else
                    {
                        // When y dominates and is not positive, kinematicVelocity keeps whatever
                        // value it held before.
                        if (myRigidbody.velocity.y > 0)
                        {
                            kinematicVelocity = Mathf.Abs(myRigidbody.velocity.y);
                        }
                    }

                    // Ensures the goal speed is at least minSpeed, replacing a low or stale value
                    // with a random speed from the band.
                    while (Mathf.Abs(kinematicVelocity) < minSpeed)
                    {
                        kinematicVelocity = Random.Range(minSpeed, maxSpeed);
                    }
                }
            }
        }
    }
}
