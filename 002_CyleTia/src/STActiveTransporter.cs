using UnityEngine;

/// <summary>
/// Transporter that binds left and right solutes into slots and animates a pass once every slot is
/// full. Per-type slot counts and detectors are filled in by subclasses.
/// </summary>
public class STActiveTransporter : STTransporter {

    public int[] soluteBindingSlots;
	public int[] soluteOpenSlots;

	public int soluteLeftBindingSlots;
	public int soluteLeftOpenSlots;
	public int soluteRightBindingSlots;
	public int soluteRightOpenSlots;

	public STMolecule[] bondedSoluteLefts;
	public STMolecule[] bondedSoluteRights;

	public ParticleFactory.ParticleEnum[] soluteTypes;
	public ParticleFactory.ParticleEnum soluteLeftType;
	public ParticleFactory.ParticleEnum soluteRightType;

	protected Animation anim;

	protected bool passingMolecule;
	protected bool pullParticles = true;

	public delegate void IonStuffDelegate();
	protected delegate void OnOpenDelegate();
	protected delegate void OnCloseDelegate();

	protected event OnOpenDelegate OnOpenEvent;
	protected event OnCloseDelegate OnCloseEvent;
	
	public event IonStuffDelegate DetectMoleculesEvent;
	public event IonStuffDelegate PassEvent;

	protected override void Awake()
	{
		base.Awake ();
	}
	
	// Use this for initialization
    protected override void Start()
    {
		base.Start();
		
		// There are two solute types, so soluteDetectors has two entries. Index 0 is the one used
		// for pulling.
		int DEFAULT_ACTIVE_TRANSPORTER_SOLUTE_TYPES = 2;
		this.soluteTypes = new ParticleFactory.ParticleEnum[DEFAULT_ACTIVE_TRANSPORTER_SOLUTE_TYPES];
		this.soluteDetectors = new Transform[DEFAULT_ACTIVE_TRANSPORTER_SOLUTE_TYPES];
		this.soluteBindingSlots = new int[DEFAULT_ACTIVE_TRANSPORTER_SOLUTE_TYPES];
		this.soluteOpenSlots = new int[DEFAULT_ACTIVE_TRANSPORTER_SOLUTE_TYPES];

		this.animationScript = this.GetComponent<transportControlScript>();
		this.anim = this.GetComponent<Animation>();

        firstDetectionRadius = 10;
	}

	protected override void Update()
	{
		base.Update();
		
		// Order matters. Detection can add PassEvent in the same frame, so a pass can start the
		// frame a slot fills. OpenClose runs last.
		if (this.DetectMoleculesEvent != null)
		{
			this.DetectMoleculesEvent();
		}
		
		//If the attractee has been bound to a slot, stop attracting other molecules
		if (this.firstAttractee != null)
		{
			this.PullNearestParticleEvent -= this.PullNearestParticle;
		}

		//If all binding sites are full, the transporter isn't already passing a molecule and is null then pass
		if (this.PassEvent != null)
		{
			this.PassEvent();
		}
		
		//	Delegate handles opening, but could apply for any action that needs to be done once at the start of said action
		if(this.OnOpenEvent != null)
		{
			this.OnOpenEvent ();
		}
		
		//	Delegate used to handle closing, but could apply for any action that needs to be done once at the beginning of said action
		if (this.OnCloseEvent != null)
		{
			this.OnCloseEvent ();
		}
		
		this.OpenClose ();
	}

	protected virtual void OpenClose()
	{

	}

	protected virtual void DetectMolecules()
	{
		for (int j = 0; j < this.soluteOpenSlots.Length; j++)
		{
			if (this.soluteOpenSlots[j] > 0)
			{
				this.hits = ColliderRegionManager.singelton.OverlapSphere(this.soluteDetectors[j].GetComponent<SteeringColliderGizmo>().collider, 0.35f);
				
				for (int i = 0; i < this.hits.Count; i++)
				{
					this.m = this.hits[i].owner as STMolecule;	//	Convert to STMolecule
					
					if (this.m != null)
					{
						if (m.type == this.soluteLeftType && !this.ignoreMolecules.Exists (delegate (MoleculeInterationObject.ignoreMolecule iM) {return iM.molecule == m;})) //	If left type and NOT being ignored
						{
							if (this.soluteLeftOpenSlots > 0 && !m.transform.IsChildOf(this.transform))	//	First slot empty and not a child of transporter (Edge Case)
							{
								this.BondMolecule(m, this.bondedSoluteLefts, ref this.soluteLeftOpenSlots);
								// BondMolecule has already decremented the open count, so the
								// child index is the new count. With 2 slots, the first bond goes
								// to child 1 and the second to child 0.
								m.transform.position = this.soluteDetectors[j].GetChild(this.soluteLeftOpenSlots).position;
								m.transform.parent = this.soluteDetectors[j].GetChild(this.soluteLeftOpenSlots);
								// After a left bind, detection stops and the pass is armed.
								// Right-side bonds do neither.
								this.DetectMoleculesEvent -= this.DetectMolecules;
								this.PassEvent += this.TransportMolecules;
							}
						}
						else if (m.type == this.soluteRightType)		//	Else if right type (Will never by ignored, due to release method)
						{
							// Right-type molecules bind only when they are at a greater x than the
							// transporter.
							if(m.transform.position.x > this.transform.position.x && this.soluteRightOpenSlots > 0 && !m.transform.IsChildOf(this.transform))	//	If molecule is further along x axis, first slot empty and not a child of transporter (Edge Case)
							{
								this.BondMolecule (m, this.bondedSoluteRights, ref this.soluteRightOpenSlots);
								m.transform.position = this.soluteDetectors[j].GetChild(this.soluteRightOpenSlots).position;
								m.transform.parent = this.soluteDetectors[j].GetChild(this.soluteRightOpenSlots);
							}
						}
					}
				}
			}
		}
		
		// This runs every detection frame, whether or not anything bound.
		this.CheckAttractees (); //If no interactions occurred, check to re-release attractees
	}
	
	protected void CheckAttractees()
	{
		if (this.firstAttractee != null) //If it isn't being pulled anymore and hasn't bound because of slots being full
		{
			// An attractee that has been pulled for over 7 seconds without binding is dropped and
			// ignored for 5 seconds, then pulling restarts from the inside region.
			if (Time.timeSinceLevelLoad - this.pullTimer > 7.0f)
			{
				this.ignoreMolecules.Add (new MoleculeInterationObject.ignoreMolecule(this.firstAttractee, Time.timeSinceLevelLoad, 5.0f));
				this.firstAttractee.sBehavior.SeekOff ();
				this.firstAttractee.sBehavior.target = null;
				this.firstAttractee.beingPulled = false;
				this.firstAttractee = null;
				if (this.PullParticles)
				{
					firstRegionDetectingFrom = membrane.insideRegion;
					this.PullNearestParticleEvent += this.PullNearestParticle;
				}
			}
			else if (!this.membrane.insideRegion.ContainsParticle(this.firstAttractee))
			{
				this.firstAttractee.sBehavior.SeekOff ();
				this.firstAttractee.sBehavior.target = null;
				this.firstAttractee.beingPulled = false;
				this.firstAttractee = null;
				if (this.PullParticles)
				{
					firstRegionDetectingFrom = membrane.insideRegion;
					this.PullNearestParticleEvent += this.PullNearestParticle;
				}
			}
			else if (this.firstAttractee.transf.parent != this.pool.transform && this.PullParticles)
			{
				this.firstRegionDetectingFrom = membrane.insideRegion;
				this.PullNearestParticleEvent += this.PullNearestParticle;
			}
		}
	}

	/// <summary>
	/// Puts m in the first null slot and decrements openSlots once. If m is already bonded, or the
	/// array has no null slot, nothing changes.
	/// </summary>
	protected virtual void BondMolecule(STMolecule m, STMolecule[] mArray, ref int openSlots)
	{
		for (int j = 0; j < mArray.Length; j++)
		{
			if (mArray[j] == null)
			{
				m.useSteering = false;
				openSlots--;
				mArray[j] = m;
				break;
			}
			else if(m == mArray[j])
			{
				break;
			}
		}
	}

	protected virtual void RemoveMolecules(STMolecule[] mArray, ref int openSlots)
	{
		//Release Attractees

		for (int j = 0; j < mArray.Length; j++)
		{
			mArray[j].useSteering = true;
			openSlots++;
			mArray[j].transf.parent = this.pool.transform;
			this.Transport(mArray[0]);
			mArray[j] = null;
			break;
		}
	}

	protected virtual void TransportMolecules()
	{
		// This needs both counts at 0. A side whose open count was never set stays at 0 and counts
		// as full. Example: STCaATPase, where only the one calcium slot matters.
		if (this.soluteLeftOpenSlots == 0 && this.soluteRightOpenSlots == 0)
		{
			this.passingMolecule = true;
			
			this.drawNetForceIndicators = false;
			this.animationScript.playLeft = true;
            this.anim.Play("CaPump");
			
			// Unsubscribing makes the pass animation start once per fill.
			this.PassEvent -= this.TransportMolecules;
		}
	}

	/// <summary>
	/// Side 0 targets 1.05 units toward +x and side 1 targets 1.05 units toward −x. Any other side
	/// targets the world origin. The bounds row is chosen by which side of the transporter the
	/// target lies on.
	/// </summary>
	private void TransporterOpen(STMolecule m, int side) 
    {
		m.sBehavior.useBounds = true;

		Vector3 spot = Vector3.zero;
		
		if(side == 0)
		{
            spot = this.transform.position + new Vector3(1.05f, 0, 0);
		}
		else if(side == 1)
		{
            spot = this.transform.position + new Vector3(-1.05f, 0, 0);
		}

		if(spot.x < this.transform.position.x)
		{
		 	m.sBehavior.DefineBounds(m.bounds[1,0], m.bounds[1,1]);
		}
		else
		{
			m.sBehavior.DefineBounds(m.bounds[0,0], m.bounds[0,1]);
		}
		
		m.sBehavior.GravitationOff ();
		m.sBehavior.targetPos = spot + m.sBehavior.velocity;
		m.sBehavior.SeekOn ();
	}

	protected virtual void PassMolecule(STMolecule m)
	{
		m.useSteering = false;
		m.beingPulled = false;
		
		this.passingMolecule = true;
		
		if (this.firstAttractee != null)
		{
			this.firstAttractee.sBehavior.SeekOff ();
		}
		if (this.secondAttractee != null)
		{
			this.secondAttractee.sBehavior.SeekOff ();
		}

		this.firstAttractee = null;
		this.secondAttractee = null;

		m.sBehavior.SeekOff ();
	}

	protected virtual void TriggerFirstSoluteRelease(int index)
	{
		this.RemoveMolecules (this.bondedSoluteLefts, ref this.soluteLeftOpenSlots);
	}

	public bool PullParticles
	{
		get
		{
			return this.pullParticles;
		}

		set
		{
			// This resubscribes only on a false-to-true change. Remove-then-add leaves a single
			// handler.
			if (value && value != this.pullParticles)
			{
				this.firstRegionDetectingFrom = this.membrane.insideRegion;
				this.firstDetectingGameObject = this.soluteDetectors[0].gameObject;
				this.PullNearestParticleEvent -= this.PullNearestParticle;
				this.PullNearestParticleEvent += this.PullNearestParticle;
			}
			this.pullParticles = value;
		}
	}
}
