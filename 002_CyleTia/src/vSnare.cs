/*
 * Lets a SNARE capture one solute molecule. Start locates the syntaxin2 Animator and a single
 * solute detector. InPlace, which needs membrane to be set, subscribes the pull and detection
 * handlers. Each detection pass binds any matching molecule near the detector, parents it there
 * and raises OnBindEvent. CheckAttractees releases a molecule being pulled once it takes too long
 * or leaves the inside region.
 */
using UnityEngine;

public class vSnare : Snare
{
    private Animator anim;
	public	bool hasBind;
	public	bool	detectIonsEnabled;
    
	public	delegate	void OnBindDelegate();
	public	event OnBindDelegate OnBindEvent;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();
        anim = this.transform.FindChild("syntaxin2").GetComponent<Animator>();

        // Replaces any detectors set by the base class with the single detector under syntaxin2.
        soluteDetectors = new Transform[1];
        soluteDetectors[0] = this.transform.FindChild("syntaxin2").FindChild("firstSoluteDetector0");

        firstDetectionRadius = 10;
    }

    protected override void Update()
    {
        base.Update();
    }

	public override void AddToMembrane (Membrane m, int mIndex)
	{
		base.AddToMembrane (m, mIndex);
		if(isBsnare)
		{
			this.transform.Rotate(0, 0, 180);
		}
		else
		{
			this.transform.Rotate(0, 0, 0);
		}
		// The rotation choice is the reverse of tSnare's, and the offset goes down instead of up.
		this.transform.Translate(0, -0.5f, -0.5f);
	}

	public void	InPlace()
	{
		firstRegionDetectingFrom = membrane.insideRegion;

		firstDetectingGameObject = soluteDetectors [0].gameObject;
		
		// Using += means a second call to InPlace subscribes each handler again.
		PullNearestParticleEvent += new PullNearestParticleDelegate (PullNearestParticle);
		DetectMoleculesEvent += new IonStuffDelegate (DetectIons);
	}

    public override void DetectIons()
    {
        base.DetectIons();

        for(int i=0; i<soluteDetectors.Length; i++)
        {
            // Looks for owners within 0.55 of the detector's collider.
            hits = ColliderRegionManager.singelton.OverlapSphere(soluteDetectors[i].GetComponent<SteeringColliderGizmo>().collider, 0.55f);
            for (int j = 0; j < hits.Count; j++)
            {
                if (hits[j].owner != null)
                {
                    m = hits[j].owner as STMolecule;
                    // Binds only molecules of firstSolute that are in the inside region, not in
                    // ignoreMolecules and not already parented to this detector.
                    if (m != null &&
                        !ignoreMolecules.Exists((ignoreMolecule iM) => { return iM.molecule == m; }) &&
                        m.type == firstSolute &&
                        membrane.insideRegion.ContainsParticle(m) &&
                        m.transform.parent != soluteDetectors[i])
                    {
                        BindMolecule(m);
						// The scan keeps going after this, so other matching hits in the same pass
						// are bound as well.
						DetectMoleculesEvent -= new IonStuffDelegate(DetectIons);
                    }
                }
            }
        }
        CheckAttractees();
    }

    private void CheckAttractees()
    {
        if (firstAttractee != null)
        {
            // Gives up more than 7 seconds after pullTimer: the molecule goes into ignoreMolecules
            // with the current time and 5, its steering is cleared and pulling is subscribed
            // again.
            if (Time.timeSinceLevelLoad - pullTimer > 7)
            {
                ignoreMolecules.Add(new ignoreMolecule(firstAttractee, Time.timeSinceLevelLoad, 5));
                firstAttractee.sBehavior.SeekOff();
                firstAttractee.sBehavior.target = null;
                firstAttractee.beingPulled = false;
                firstAttractee = null;
                PullNearestParticleEvent += new PullNearestParticleDelegate(PullNearestParticle);
            }
            else if (!membrane.insideRegion.ContainsParticle(firstAttractee))
            {
                firstAttractee.sBehavior.SeekOff();
                firstAttractee.sBehavior.target = null;
                firstAttractee.beingPulled = false;
                firstAttractee = null;
                PullNearestParticleEvent += new PullNearestParticleDelegate(PullNearestParticle);
            }
	        else if(firstAttractee.transf.parent != pool.transform)
	        {
		        PullNearestParticleEvent += new PullNearestParticleDelegate(PullNearestParticle);
	        }
            
        }
    }
    
	/// <summary>
	/// Stops steering on the bound molecule and on both attractees, then snaps the molecule to the
	/// detector and parents it there. Pulling is unsubscribed before OnBindEvent fires; the null
	/// check covers the case where nothing has subscribed.
	/// </summary>
	private void BindMolecule(STMolecule m)
	{
		m.useSteering = false;
		m.beingPulled = false;
		if(firstAttractee != null)
		{
			firstAttractee.sBehavior.SeekOff ();
			firstAttractee.sBehavior.target = null;
		}
		if(secondAttractee != null)
		{
			secondAttractee.sBehavior.SeekOff();
			secondAttractee.sBehavior.target = null;
		}
		
        firstAttractee = null;
		secondAttractee = null;
		
		m.sBehavior.SeekOff();
		m.transform.position = soluteDetectors[0].position;
		m.transform.parent = soluteDetectors[0];
		hasBind = true;
		PullNearestParticleEvent -= new PullNearestParticleDelegate (PullNearestParticle);
		if(OnBindEvent != null)
			OnBindEvent();
	}

    public void PlayAnim(string animName)
    {
        anim.speed = 1;

        anim.Play(animName);
    }

    public void PlayAnimReverse(string animName)
    {
        // Plays the named state backwards from its end.
        anim.speed = -1;
        anim.Play(animName, 0, 1);
    }

}
