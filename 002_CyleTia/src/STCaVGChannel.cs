/*
 * Models a voltage-gated channel. Each unpaused frame, ProcessGate compares the membrane charge
 * with openThreshold, and OpenClose turns the result into open or closed, queuing the one-shot
 * OnOpen or OnClose that STChannel.Update runs on a later frame. While open, it pulls molecules
 * from the outside region and passes one touching molecule at a time through its single detector,
 * and EndPass then releases it and re-arms detection. Closing through OnCloseGate lowers the
 * threshold, which ProcessGate brings back to the base over five seconds.
 */
using UnityEngine;

public class STCaVGChannel : STChannel, VoltageGateInterface {

	public int localCharge
	{
		get;
		set;
	}
	
	public int openThreshold
	{
		get;
		set;
	}
	
	public bool voltageGateOpen
	{
		get;
		set;
	}
	
	public VoltageTracker voltageTracker
	{
		get;
		set;
	}
	
	public bool manualControlled = false;
	public bool forceOpen = false;
	/// <summary>
	/// The value ProcessGate restores openThreshold toward, copied from openThreshold in
	/// ActivateGate.
	/// </summary>
	private int baseThreshold;

	/// <summary>
	/// Time until which openThreshold is held below baseThreshold; ProcessGate reads the seconds
	/// remaining.
	/// </summary>
	public float thresholdTimer;

	protected override void Awake()
	{
		base.Awake ();
		this.ActivateGate();
		this.EndTransportEvent += this.EndPass;
	}
	
	protected override void Start()
	{
		base.Start();

		this.soluteDetectors = new Transform[1];
		this.soluteDetectors [0] = this.transform.FindChild ("firstSoluteDetector0");
		this.ActivateGate ();

	}

	protected override void Update()
	{
		if (!SimulationManager.singleton.paused && !SimulationManager.singleton.softPause)
		{
			// The gate is refreshed before base.Update, so OpenClose, called at the end of
			// base.Update, sees this frame's voltage.
			this.ProcessGate ();
			base.Update();
		}
	}
	
	public override void AddToMembrane (Membrane m, int mIndex)
	{
		base.AddToMembrane (m, mIndex);
		this.transform.Rotate(90, 0, 0);
		this.transform.Translate(-0.15f, 0, 0);
	}
	
	public override void DetectIons ()
	{
		base.DetectIons ();

		for (int j = 0; j < this.soluteDetectors.Length; j++)
		{
			this.hits = ColliderRegionManager.singelton.OverlapSphere(this.soluteDetectors[j].GetComponent<SteeringColliderGizmo>().collider, 0.35f);
			{
				for (int i = 0; i < this.hits.Count; i++)
				{	
					if (this.hits[i].owner != null)
					{
						this.m = this.hits[i].owner as STMolecule;
						if(this.m != null && !this.ignoreMolecules.Exists (delegate (MoleculeInterationObject.ignoreMolecule iM) {return iM.molecule == m;}))
						{
							// Only the first-solute type in the outside region, not already
							// parented to this detector, is passed, one molecule per frame.
							// Detection is then unsubscribed until EndPass restores it.
							if(m.type == this.firstSolute && this.membrane.outsideRegion.ContainsParticle(m) && m.transform.parent != soluteDetectors[j])
							{
								this.PassMolecule (this. m);
								this.DetectMoleculesEvent -= this.DetectIons;
								this.CheckAttractees ();
								return;
							}
						}
					}
				}
			}
		}

		this.CheckAttractees (); //If no interactions occurred, check to re-release attractees
	}

	private void CheckAttractees()
	{
		// Drops the pulled molecule after 7 seconds, ignoring it with 5.0f, or when it leaves the
		// outside region. Pulling resumes only while the channel is open.
		if (this.firstAttractee != null) //If it isn't being pulled anymore and hasn't bound because of slots being full
		{
			if (Time.timeSinceLevelLoad - this.pullTimer > 7.0f)
			{
				this.ignoreMolecules.Add (new MoleculeInterationObject.ignoreMolecule(this.firstAttractee, Time.timeSinceLevelLoad, 5.0f));
				this.firstAttractee.sBehavior.SeekOff ();
				this.firstAttractee.sBehavior.target = null;
				this.firstAttractee.beingPulled = false;
				this.firstAttractee = null;
				if (this.open)
				{
					this.PullNearestParticleEvent += this.PullNearestParticle;
				}
			}
			else if (!this.membrane.outsideRegion.ContainsParticle(this.firstAttractee))
			{
				this.firstAttractee.sBehavior.SeekOff ();
				this.firstAttractee.sBehavior.target = null;
				this.firstAttractee.beingPulled = false;
				this.firstAttractee = null;
				if (this.open)
				{
					this.PullNearestParticleEvent += this.PullNearestParticle;
				}
			}
			else if (this.firstAttractee.transf.parent != this.pool.transform && this.open)
			{
				this.PullNearestParticleEvent += this.PullNearestParticle;
			}
		}
	}

	protected override void EndPass(STTransporter transporter)
	{
		for (int j = 0; j < this.soluteDetectors.Length; j++)
		{
			for (int i = 0; i < this.soluteDetectors [j].transform.childCount; i++)
			{
				this.m = this.soluteDetectors[j].transform.GetChild(i).GetComponent<STMolecule>();
				if(this.m != null)
				{
					this.m.transform.parent = this.pool.transform;
					this.m.useSteering = true;
					this.Transport(this.m);
				}
			}

			this.animationScript.setupLeft = true;
		}
		// The parameterless base EndPass re-subscribes DetectIons and pulling if the channel is
		// still open.
		base.EndPass ();
	}
	
	protected override void OpenClose ()
	{
		// forceOpen keeps the channel open whatever the voltage, while opening is still held back
		// until awakeTime.
		if (!this.voltageGateOpen && this.open && !this.forceOpen)
		{
			this.open = false;
			this.OnCloseEvent += this.OnClose;
		}
		else if (((this.voltageGateOpen && !this.open) || (this.forceOpen && !this.open)) && Time.timeSinceLevelLoad >= this.awakeTime)
		{
			this.open = true;
			this.OnOpenEvent += this.OnOpen;
		}

		// Before awakeTime the channel is shut every frame, overriding any opening above.
		if (Time.timeSinceLevelLoad < this.awakeTime)
		{
			this.open = false;
			this.drawNetForceIndicators = false;
		}
		
		if(this.open && !this.animationScript.openChannel) {
			this.animationScript.openChannel = true;
		}
	}

	public void SubscribeToGateEvent()
	{
		this.OnCloseEvent += this.OnCloseGate;
	}

	protected override void OnOpen()
	{
		base.OnOpen();
		
		this.animationScript.setupLeft = true;

		this.PullOutside();

		this.DetectMoleculesEvent += this.DetectIons;
		this.colorController.VoltageOpenChannel();
		if (!this.manualControlled)
		{
			this.colorController.VoltageOpenChannel();
		}
		
	}
	
	protected override void OnClose()
	{
		base.OnClose ();
		this.animationScript.setupLeft = true;
		this.colorController.VoltageCloseChannel ();
	}
	
	protected void OnCloseGate()
	{
		this.open = false;
		this.drawNetForceIndicators = false;
		this.animationScript.closeGate = true;
		this.animationScript.setupLeft = true;

		for (int j = 0; j < this.soluteDetectors.Length; j++)
		{
			for (int i = 0; i < this.soluteDetectors[j].childCount; i++)
			{
				this.m = this.soluteDetectors[j].GetChild(i).GetComponent<STMolecule> ();
				if (this.m != null)
				{
					this.m.useSteering = true;
					this.m.transform.parent = this.pool.transform;
				}
			}
		}
		
		this.ReleaseAttractees ();
		this.thresholdTimer = Time.timeSinceLevelLoad + 5.0f;
		// Lowers the threshold. ProcessGate then recomputes it as baseThreshold minus whole
		// seconds remaining: at time 20 the timer is 25, so the next frame, with about 4.98 left,
		// gives -40 - 4 = -44, rising to -40 in the last second.
		this.openThreshold -= (int)this.thresholdTimer;
		this.colorController.VoltageCloseChannel();
		this.DetectMoleculesEvent -= this.DetectIons;
		// One-shot: it unsubscribes itself, so SubscribeToGateEvent must be called again before
		// the next close.
		this.OnCloseEvent -= this.OnCloseGate;
	}

	protected override void PassMolecule(STMolecule temp)
	{
		base.PassMolecule (temp);
		
		// Parks the passing molecule on the single detector, which is where EndPass later finds
		// it.
		temp.transform.position = this.soluteDetectors[0].position;
		temp.transform.parent = this.soluteDetectors[0];
		this.animationScript.playLeft = true;
	}

	public void ActivateGate()
	{
		//	Set Defaults
		this.localCharge = 0;
		this.openThreshold = -40;
		this.baseThreshold = this.openThreshold;
		this.voltageGateOpen = false;
		
		//  No need to dispose of old one because it immediately loses reference and gets garbage collected anyways.
		this.voltageTracker = new VoltageTracker ();

        thresholdTimer=Time.timeSinceLevelLoad;
		
		this.animationScript.setupLeft = true;
	}
	
	public void ProcessGate()
	{
		if (this.openThreshold < this.baseThreshold && this.thresholdTimer - Time.timeSinceLevelLoad >= 0)
		{
		    this.openThreshold = this.baseThreshold - (int)(this.thresholdTimer - Time.timeSinceLevelLoad);
        }

		this.localCharge = this.membrane.charge;

		// The gate opens when the charge is at or above the threshold: with -40, a charge of -45
		// keeps it shut, and -40 or -30 opens it.
		if (this.localCharge < this.openThreshold)
		{
			this.voltageGateOpen = false;
		}
		else
		{
			this.voltageGateOpen = true;
		}
	}
}
