/*
 * Models a voltage-gated channel whose gate opens when membrane charge reaches openThreshold, may
 * stay open for timeOpen seconds, then stays inactivated until the charge falls back below
 * threshold. Each unpaused Update, ProcessGate eases openThreshold back toward baseThreshold and
 * copies membrane.charge into localCharge to set voltageGateOpen. OpenClose combines that with
 * timerGateOpen, blocked and forceOpen. A timer-driven close runs OnCloseGate, which releases held
 * molecules and lowers the threshold by 5 for 5 seconds, while a voltage-driven close runs
 * OnClose, which re-arms the timer gate. DetectToxin binds Lidocain at the inside detector or
 * BmKAEP at the outside one, and BmKAEP shifts both thresholds.
 */
using UnityEngine;

public class STNaVGChannel : STChannel, VoltageGateInterface, TimerGatedInterface, STIntraCellularBlockingToxinInterface, STInhibitoryToxinInterface, STBlockingToxinInterface
{
	
	
	public bool manualControlled;
	
	/// <summary>
	/// Opens the gate whenever it is closed, even if blocked or either gate is shut, and disables
	/// both close branches; before awakeTime the gate is still held closed.
	/// </summary>
	public bool forceOpen;
	
	/// <summary>
	/// Resting threshold that ProcessGate restores openThreshold to; BmKAEP binding and removal
	/// move it along with openThreshold.
	/// </summary>
	int baseThreshold;
	public float thresholdTimer;

	
	

	
	protected override void Awake()
	{
		base.Awake();

		InitializeBlockingInterface();
		InitializeInhibitoryInterface();
		ActivateGate();
		EndTransportEvent += EndPass;
		
	}
	
	protected override void Start ()
	{
		base.Start();
		
		soluteDetectors = new Transform[1];
		soluteDetectors[0] = transform.FindChild("firstSoluteDetector0");
		
		
		
		
		InitializeBlockingInterface();
		InitializeInhibitoryInterface();
		ActivateGate();
		DetectMoleculesEvent += DetectToxin;
		

	}
	
	protected override void Update ()
	{
		if (!SimulationManager.singleton.paused && !SimulationManager.singleton.softPause)
		{
			ProcessGate();
			base.Update();
			
		}
	}
	
	
	public override void DetectIons()
	{
		base.DetectIons();
		
		
		for (int i = 0; i < soluteDetectors.Length; i++)
		{
			// The first firstSolute molecule outside the membrane that is not ignored or already
			// parented to the detector is passed, then DetectIons unsubscribes itself and the scan
			// ends.
			hits = ColliderRegionManager.singelton.OverlapSphere(soluteDetectors[i].GetComponent<SteeringColliderGizmo>().collider, 0.25f);
			for (int j = 0; j < hits.Count; j++)
			{
				if (hits[j].owner != null)
				{
					m = hits[j].owner as STMolecule;
				
						
					if (m != null && m.type == firstSolute && membrane.outsideRegion.ContainsParticle(m) && m.transform.parent != soluteDetectors[i] && !ignoreMolecules.Exists( iM => iM.molecule == m ))
					{
						PassMolecule(m);
						DetectMoleculesEvent -= DetectIons;
						CheckAttractees();
						return;
					}
				}
				

			}
		}
		
		CheckAttractees();
	}
	
	
	void CheckAttractees()
	{
		// Releases the pulled molecule after more than 7 seconds since pullTimer, also ignoring
		// it, or as soon as it leaves the outside region.
		if (firstAttractee != null)
		{
			if (Time.timeSinceLevelLoad - pullTimer > 7.0f)
			{
				ignoreMolecules.Add(new ignoreMolecule(firstAttractee, Time.timeSinceLevelLoad, 5));
				firstAttractee.sBehavior.SeekOff();
				firstAttractee.sBehavior.target = null;
				firstAttractee.beingPulled = false;
				firstAttractee = null;
				if (open)		//Resubscribe to allow another particle to be attracted
				{
					PullNearestParticleEvent += PullNearestParticle;
				}
			}
			else if (!membrane.outsideRegion.ContainsParticle(firstAttractee))   //if it moved to far, release it so the channel can capture something else
			{
				firstAttractee.sBehavior.SeekOff();
				firstAttractee.sBehavior.target = null;
				firstAttractee.beingPulled = false;
				firstAttractee = null;
				if (open)		//Resubscribe to allow another particle to be attracted
				{
					PullNearestParticleEvent += PullNearestParticle;
				}
			}
		}
		
		
		
	}
	
	
	
	protected override void EndPass(STTransporter transporter)
	{
		
		// Returns each molecule PassMolecule parented to a detector to the pool and transports it.
		for (int i = 0; i < soluteDetectors.Length; i++)
		{
			for (int j = 0; j < soluteDetectors[i].transform.childCount; j++)
			{
				m = soluteDetectors[i].transform.GetChild(j).GetComponent<STMolecule>();
				
				if (m != null)
				{
					
					m.transform.parent = pool.transform;
					m.useSteering = true;
					Transport(m);
				}
			}
			
			animationScript.setupLeft = true;
			
		}
		
		base.EndPass();
		
		
		
	}
	
	protected override void OpenClose()
	{
		// Example: OnOpen at 20 s sets timer to 35, so from 35 s timerGateOpen is false and the
		// second branch below closes through OnCloseGate.
		if (open && timer <= Time.timeSinceLevelLoad && timerGateOpen && timerOperating) //Close gate if it is open and timer has finished
		{
			timerGateOpen = false;
		}
		
		// A closed voltage gate wins and closes through OnClose, which sets timerGateOpen true;
		// because this also runs while closed with the timer gate shut, it is what re-arms an
		// inactivated channel once charge falls below threshold.
		if (!voltageGateOpen && (open || !timerGateOpen) && !forceOpen) //close gate if open or if time gate check it
		{
			open = false;
			OnCloseEvent += OnClose;

			
		}
		else if (!timerGateOpen && open && !forceOpen)
		{
			open = false;
			OnCloseEvent += OnCloseGate;
		}
		else if (!blocked && timerGateOpen && voltageGateOpen && !open || forceOpen && !open)//open gate if closed and voltage gate switched
		{
			open = true;
			OnOpenEvent += OnOpen;

		}
		//make inactive until simulation starts
		if (Time.timeSinceLevelLoad < awakeTime)
		{
			open = false;
			drawNetForceIndicators = false;
		}
		
	}
	
	/// <summary>
	/// Lets other code attach OnCloseGate; it detaches itself when it runs.
	/// </summary>
	public void SubscribeToGateEvent()
	{
		OnCloseEvent += OnCloseGate;
		
	}
	
	
	protected override void OnOpen()
	{
		base.OnOpen();
		animationScript.setupLeft = true;
		PullOutside();
		DetectMoleculesEvent += DetectIons;
		colorController.VoltageOpenChannel();
		
		// Starts the countdown that the first check in OpenClose compares against; timeOpen is 15
		// after ActivateGate.
		timer = Time.timeSinceLevelLoad + timeOpen;
		
		if (!manualControlled)
		{
			colorController.VoltageOpenChannel();
		}
		
		
		



	}
	
	
	protected override void OnClose() // When it closes DO:
	{
		base.OnClose();
		animationScript.setupLeft = true;
		
		
		// Re-arms the timer gate after a voltage-driven close, so the channel can open again when
		// voltageGateOpen is next true.
		timerGateOpen = true;
		
		
		
		colorController.VoltageCloseChannel();
		
		
	}
	
	protected void OnCloseGate() // When it closes DO:
	{
		drawNetForceIndicators = false;
		
		animationScript.closeGate = true;
		
		
		animationScript.setupLeft = true;
		
		// Leaving timerGateOpen false keeps OpenClose from reopening until a voltage-driven close
		// runs OnClose.
		timerGateOpen = false;
		
		for (int i = 0; i < soluteDetectors.Length; i++)
		{
			// Iterates backwards because reparenting a molecule to the pool removes it from the
			// detector, which would shift the indices of a forward loop.
			for (int j = soluteDetectors[i].childCount - 1; j >= 0; j--)
			{
				m = soluteDetectors[i].GetChild(j).GetComponent<STMolecule>();
				
				if (m != null)
				{
					m.useSteering = true;
					m.transform.parent = pool.transform;
				}
			}
		}
		ReleaseAttractees();
		
		
		// Refractory period. openThreshold is lowered to 5 below baseThreshold. ProcessGate then
		// pulls it back to baseThreshold minus the seconds remaining, so for 5
		// seconds the threshold sits 5 to 0 below its base.
		thresholdTimer = Time.timeSinceLevelLoad + 5;
		openThreshold = baseThreshold - 5;
		
		
		colorController.VoltageCloseChannel();
		
		DetectMoleculesEvent -= DetectIons;
		
		OnCloseEvent -= OnCloseGate;
		
	}
	
	
	protected override void PassMolecule(STMolecule temp)
	{
		base.PassMolecule(temp);
		
		

		temp.transform.position = soluteDetectors[0].position;
		temp.transform.parent = soluteDetectors[0];

		animationScript.playLeft = true;


		

	}
	
	//NaVGate stuff
	
	public int localCharge {get;set;}
	public int openThreshold {get;set;}
	
	public bool voltageGateOpen{get;set;}
	
	public VoltageTracker voltageTracker {get;set;}
	
	public float timeOpen{get;set;}
	public float timer{get;set;}
	public bool timerGateOpen{get;set;}
	
	public int toxinBindingSlots{get;set;}
	public int toxinOpenSlots{get;set;}
	public STMolecule[] toxinsBonded{get;set;}
	public float toxinBondedTimer{get;set;}
	public float toxinBondLength{get;set;}
	public Transform[] toxinDetectors{get;set;}
	public bool blocked{get;set;}
	
	
	public bool timerOperating = true;
	
	public float inhibitionAmount{get;set;}



	public void ActivateGate()
	{
		localCharge = -90;
		openThreshold = -55;
		// baseThreshold records -55 as the resting value for the recovery in ProcessGate.
		baseThreshold = openThreshold;
		voltageGateOpen = false;
		voltageTracker = new VoltageTracker();
		
		//Timer gate stuff
		thresholdTimer = Time.timeSinceLevelLoad;
		timer = 0;
		timeOpen = 15;
		timerGateOpen = true;
		
		//Animation Stuff
		animationScript.hasGate = true;
		animationScript.setupLeft = true;
		
	}
	
	public void ProcessGate()
	{
		// Example: closed at 10 s with baseThreshold -55, so thresholdTimer is 15; at 12.4 s, 2.6
		// s remain, truncated to 2, giving -57; after 15 s it snaps back to -55.
		if (openThreshold < baseThreshold && thresholdTimer - Time.timeSinceLevelLoad >= 0)
		{
			openThreshold = baseThreshold - (int)(thresholdTimer - Time.timeSinceLevelLoad);
		}
		else if (openThreshold < baseThreshold)
		{
			openThreshold = baseThreshold;
		}
		
		localCharge = membrane.charge;
		
		//Voltage Gate Check
		if (localCharge < openThreshold)
		{
			voltageGateOpen = false;
		}
		else
		{
			voltageGateOpen = true;
		}
	}

	
	public void InitializeBlockingInterface()
	{
		// Index 0 is the inside detector and index 1 the outside one; DetectToxin and AcceptToxin
		// branch on these indices.
		toxinBindingSlots = 2;
		toxinOpenSlots = toxinBindingSlots;
		
		toxinsBonded = new STMolecule[toxinBindingSlots];
		toxinBondedTimer = Time.timeSinceLevelLoad;
		toxinBondLength = Mathf.Infinity;
		
		
		toxinDetectors = new Transform[toxinBindingSlots];
		blocked = false;
		
		toxinDetectors[0] = transform.FindChild("IntraCellularToxinDetector0");
		toxinDetectors[1] = transform.FindChild("ExtraCellularToxinDetector0");
	}
	
	public void InitializeInhibitoryInterface()
	{
		// Cast to int when applied, so a bound BmKAEP lowers the thresholds by 35.
		inhibitionAmount = -35f;
	}
	
	public void ProcessInhibitoryInterface()
	{
	
	}
	
	public void DetectToxin()
	{
		if (toxinOpenSlots > 0)
		{
			
			for (int detector = 0; detector < toxinDetectors.Length; detector++)
			{
				if (toxinsBonded[detector] == null)
				{

					
					hits = ColliderRegionManager.singelton.OverlapSphere(toxinDetectors[detector].GetComponent<SteeringColliderGizmo>().collider, 0.25f);
					
					for(int i = 0; i < hits.Count; i++)
					{
					
						m = hits[i].owner as STMolecule;
					
						if (m != null && !ignoreMolecules.Exists(iM => iM.molecule == m))
						{
							// Detector 0 accepts only Lidocain and detector 1 only BmKAEP.
							if (detector == 0)
							{
								if (m.type == ParticleFactory.ParticleEnum.Lidocain)
								{
									AcceptToxin(m, detector);
								}
							}
							else
							{
								if (m.type == ParticleFactory.ParticleEnum.BmKAEP)
								{
									AcceptToxin(m, detector);
								}
							}
						}
					}
				}
			}
		}
		else
		{
			DetectMoleculesEvent -= DetectToxin;
			DetectMoleculesEvent += RemoveToxin;
		}
	}
	
	public void AcceptToxin(STMolecule m, int index)
	{
		
		if (toxinsBonded[index] == null)
		{
			m.sBehavior.AllOff();
			toxinOpenSlots--;
			toxinsBonded[index] = m;
			
			m.transform.position = toxinDetectors[index].position;
			m.transform.parent = transform;
			blocked = true;
		}
		
		// Lidocain sets toxinBondedTimer to now plus toxinBondLength, Infinity by default. BmKAEP
		// lowers openThreshold and moves baseThreshold with it so ProcessGate does not pull it
		// back: -55 plus -35 gives -90.
		if (index == 0 && toxinsBonded[index] != null)
		{
			toxinBondedTimer = (Time.timeSinceLevelLoad + toxinBondLength) ;
		}
		else if (index == 1 && toxinsBonded[index] != null)
		{
			toxinBondedTimer = Mathf.Infinity;
			openThreshold += (int)inhibitionAmount;
			baseThreshold = openThreshold;
		}
		else
		{
			toxinBondedTimer = Mathf.Infinity;
		}
	}
	
	public void RemoveToxin()
	{
		if (toxinBondedTimer < Time.timeSinceLevelLoad)
		{
			for (int i = 0; i < toxinsBonded.Length; i++)
			{
				if (toxinsBonded[i] != null)
				{
					// Pushes the toxin outward along the line from the channel, then destroys it.
					toxinsBonded[i].sBehavior.targetPos = toxinsBonded[i].transform.position + (toxinsBonded[i].transform.position - transform.position);
					toxinsBonded[i].sBehavior.SeekVelocityOn();
					toxinsBonded[i].sBehavior.Update();
					toxinOpenSlots++;
					Destroy(toxinsBonded[i].gameObject);
					toxinsBonded[i] = null;
					// Removing the BmKAEP undoes its shift: -90 minus -35 returns both thresholds
					// to -55.
					if (i == 1)
					{
						openThreshold -= (int)inhibitionAmount;
						baseThreshold = openThreshold;
					}
				}
			}
			
			DetectMoleculesEvent += DetectToxin;
			DetectMoleculesEvent -= RemoveToxin;
		}
	}
	

}
