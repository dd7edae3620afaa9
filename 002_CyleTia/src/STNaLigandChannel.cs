/*
 * Models a channel that opens only while both of its ligand sites hold an Ach molecule and its
 * single toxin site holds no DTC, then passes firstSolute molecules across. Each unpaused Update
 * advances steeringCollider, runs ProcessGate to pull nearby Ach toward the two ligand detectors,
 * then runs the base update. Handlers on DetectMoleculesEvent bind ligands and toxin. Binding
 * fills bonded and lowers openSlots, which OpenClose reads to open or close the gate. Once both
 * sites are full, DetectLigand swaps itself for RemoveLigands, which frees both ligands after
 * bondLength seconds and swaps back. Opening subscribes DetectIons, which unsubscribes itself
 * after handing one ion to PassMolecule.
 */
using UnityEngine;
using System.Collections.Generic;
using Behaviors.Steering;

public class STNaLigandChannel : STChannel, STLigandGatedInterface, STBlockingToxinInterface
{
	
	
	/// <summary>
	/// Backing flag for pullLigands; AcceptLigand binds nothing while it is false, so ligands are
	/// captured only after pullLigands is set true.
	/// </summary>
	private bool _pullLigands = false;
	
	public bool pullLigands
	{
		get{return _pullLigands;}
		set
		{
			// The handler is added or removed only when the value actually changes, so setting
			// true twice does not subscribe PullNearestParticle twice.
			if (value && _pullLigands != value)
			{
				PullNearestLigandEvent += new PullNearestLigandDelegate(PullNearestParticle);
			}
			else if (!value && _pullLigands != value)
			{
				PullNearestLigandEvent -= new PullNearestLigandDelegate(PullNearestParticle);
			}	
			_pullLigands = value;
		}
	}
	
	
	/// <summary>
	/// ProcessGate invokes this with the ligand type, the outside region, the target detector
	/// object and the colliders around the channel, and records the returned molecule as that
	/// detector's attractee.
	/// </summary>
	public delegate STMolecule PullNearestLigandDelegate(ParticleFactory.ParticleEnum solute, Region region, GameObject go, List<SteeringCollider> hits);
	public event PullNearestLigandDelegate PullNearestLigandEvent;
	

	/// <summary>
	/// Indexed like bonded and ligandDetectors: entry i is steered toward detector i and is cleared
	/// when that slot binds or its ligand is released.
	/// </summary>
	private STMolecule[] ligandAttractees; //Ligands that are being pulled by this channel
	
	/// <summary>
	/// slots and emptySlots mirror bindingSlots and openSlots; ProcessGate refreshes emptySlots and
	/// bonds each frame.
	/// </summary>
	public int slots;
	public int emptySlots;
	
	public STMolecule[] bonds;
	/// <summary>
	/// Search radius around steeringCollider for pulling, far wider than the 0.25 used for binding
	/// at each detector.
	/// </summary>
	float ligandDetectionRadius = 10;
	
	protected override void Awake()
	{
		base.Awake();

		

		// Both interfaces are initialized here and again in Start, so the slot arrays and detector
		// lookups are rebuilt before DetectLigand and DetectToxin are subscribed.
		InitializeBlockingInterface();
		ActivateGate();
		EndTransportEvent += EndPass;
		
	}
	
	protected override void Start ()
	{
		base.Start();
		
		soluteDetectors = new Transform[1];
		// DetectIons, EndPass and PassMolecule all rely on this child being found under this name.
		soluteDetectors[0] = transform.FindChild("firstSoluteDetector0");

		steeringCollider = new SteeringCollider(name, this);
		

		animationScript = GetComponent<transportControlScript>();
		
		InitializeBlockingInterface();
		ActivateGate();
		// Ligand and toxin detection run from the start; DetectIons is added only when the gate
		// opens.
		DetectMoleculesEvent += DetectLigand;
		DetectMoleculesEvent += DetectToxin;
		
		
		colorController.LigandChannelDeactivate();

	}
	
	protected override void Update ()
	{
		if (!SimulationManager.singleton.paused && !SimulationManager.singleton.softPause)
		{
			steeringCollider.Process();
			ProcessGate();
			base.Update();
			
		}
	}
	
	public override void DetectIons()
	{
		base.DetectIons();
		
		
		// Scans 0.25 around each solute detector for a firstSolute molecule in the outside region
		// that is not on the ignore list.
		for (int i = 0; i < soluteDetectors.Length; i++)
		{
			hits = ColliderRegionManager.singelton.OverlapSphere(soluteDetectors[i].GetComponent<SteeringColliderGizmo>().collider, 0.25f);
			for (int j = 0; j < hits.Count; j++)
			{
				m =  hits[j].owner.GetComponent<STMolecule>();
				if (m != null && m.type == firstSolute && membrane.outsideRegion.ContainsParticle(m) && !ignoreMolecules.Exists( iM => iM.molecule == m ))
				{
					// A molecule already parented to the detector was passed by PassMolecule and
					// is skipped so it is not passed twice.
					if (m.transform.parent != soluteDetectors[i])
					{
						PassMolecule(m);
						// After one pass DetectIons removes itself, so no further ion is taken
						// until OnOpen subscribes it again.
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
		// Releases the pulled molecule after more than 7 seconds since pullTimer, also adding it
		// to ignoreMolecules, or as soon as it leaves the outside region without ignoring it.
		// Example: pullTimer 12, now 19.5 gives 7.5, so it is released. While open,
		// PullNearestParticle is resubscribed so another can be pulled.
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
			else if (firstAttractee.transf.parent != pool.transform && open)
			{
				PullNearestParticleEvent += PullNearestParticle;
				
			}
		}
		
		
		
	}
	
	
	protected override void EndPass(STTransporter transporter)
	{
		
		// Each molecule PassMolecule parented to a solute detector goes back to the pool with
		// steering on and is handed to Transport before base.EndPass runs.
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
		// openSlots counts unbound ligand sites, so any free site closes an open gate and only
		// zero free sites with no toxin opens a closed one. Example: with one Ach bound openSlots
		// is 1 and the gate stays shut; the second bind makes it 0.
		if (openSlots != 0 && open)
		{
			open = false;
			OnCloseEvent += OnClose;
			
		}
		else if (!blocked && openSlots == 0 && !open)
		{
			open = true;
			OnOpenEvent += OnOpen;
			
		}
	}
	protected override void OnOpen()
	{
		base.OnOpen();

		animationScript.setupLeft = true;

		// Opening starts pulling solute from outside and adds DetectIons so an ion can be passed.
		PullOutside();
		DetectMoleculesEvent += DetectIons;
		colorController.LigandChannelActivate();


	}
	
	
	protected override void OnClose() // When it closes DO:
	{
		base.OnClose();

		animationScript.setupLeft = true;
		

		colorController.LigandChannelDeactivate();
		
	}
	
	protected override void PassMolecule(STMolecule temp)
	{
		base.PassMolecule(temp);
		

		// Parenting to the detector is what DetectIons checks to skip the molecule and what
		// EndPass walks to transport it.
		temp.transform.position = soluteDetectors[0].position;
		temp.transform.parent = soluteDetectors[0];

		animationScript.playLeft = true;


	}
	
	/// <summary>
	/// Ligand gate state: bindingSlots sites, openSlots of them free, bonded holding each site's
	/// molecule, and bondedTimer the level time after which RemoveLigands frees them.
	/// </summary>
	public int bindingSlots {get;set;}
	public int openSlots {get;set;}
	public STMolecule[] bonded {get;set;}
	public float bondedTimer {get;set;}
	public float bondLength {get;set;}
	public Transform[] ligandDetectors {get;set;}
	
	public int toxinBindingSlots{get;set;}
	public int toxinOpenSlots{get;set;}
	public STMolecule[] toxinsBonded{get;set;}
	public float toxinBondedTimer{get;set;}
	public float toxinBondLength{get;set;}
	public Transform[] toxinDetectors{get;set;}
	public bool blocked{get;set;}
	
	public void ActivateGate()
	{
		bindingSlots = 2;
		openSlots = bindingSlots;
		
		slots = bindingSlots;
		emptySlots = openSlots;
		bonded = new STMolecule[bindingSlots];
		bondLength = 10;
		// bonds refers to the same array as bonded, so slot changes show through it.
		bonds = bonded;
		ligandDetectors = new Transform[bindingSlots];
		// Detector i serves bonded[i] and ligandAttractees[i], so both children must exist under
		// these names.
		ligandDetectors[0] = transform.FindChild("LigandDetectors0");
		ligandDetectors[1] = transform.FindChild("LigandDetectors1");
		ligandAttractees = new STMolecule[bindingSlots];
		
		
		
	}
	public void ProcessGate()
	{
		bonds = bonded;
		emptySlots = openSlots;
		
		// Pulling runs only while a handler is subscribed and the animation is idle; with several
		// handlers the event returns the last one's result.
		if (PullNearestLigandEvent != null)
		{
			if (animationScript.currentBaseState.nameHash == transportControlScript.idleState)
			{
				for (int i = 0; i < ligandAttractees.Length; i++)
				{
					if (ligandAttractees[i] == null)
					{
						ligandAttractees[i] = PullNearestLigandEvent(ParticleFactory.ParticleEnum.Ach, membrane.outsideRegion, ligandDetectors[i].gameObject, ColliderRegionManager.singelton.OverlapSphere(steeringCollider, ligandDetectionRadius));
						
						if (ligandAttractees[i] != null)
						{
							// Removing before adding keeps repeated pulls of the same molecule
							// from stacking LigandAttracteeDestroyed subscriptions.
							ligandAttractees[i].OnDestroyEvent -= LigandAttracteeDestroyed;
							ligandAttractees[i].OnDestroyEvent += LigandAttracteeDestroyed;
						}
					}
				}
			}
			
		}
		// With both slots holding an attractee no more ligands are pulled; RemoveLigands
		// resubscribes when pullLigands is set.
		if (ligandAttractees[0] != null && ligandAttractees[1] != null)
		{
			PullNearestLigandEvent -= PullNearestParticle;
		}
	}
	
	void LigandAttracteeDestroyed()
	{
		
	}
	
	
	
	public void DetectLigand()
	{
		// While a site is free, each empty detector looks within 0.25 for an Ach that is not
		// ignored and not already bound at the other site; at zero free sites detection swaps to
		// RemoveLigands.
		if (openSlots > 0)
		{
			
			for (int detector = 0; detector < ligandDetectors.Length; detector++)
			{
				if (bonded[detector] == null)
				{

					hits = ColliderRegionManager.singelton.OverlapSphere(ligandDetectors[detector].GetComponent<SteeringColliderGizmo>().collider, 0.25f);
					
					for(int i = 0; i < hits.Count; i++)
					{

						m = hits[i].owner as STMolecule;
						
						if (m != null && m.type == ParticleFactory.ParticleEnum.Ach && !ignoreMolecules.Exists( iM => iM.molecule == m ))
						{
							bool bindSite = true;
							for (int j = 0; j < bonded.Length; j++)
							{
								if (bonded[j] == m)
								{
									bindSite = false;
									break;
								}
							}
							if (bindSite)
							{
								AcceptLigand(m, detector);
							}
						}
					}
				}
			}
			CheckLigandAttractees();
		}
		else
		{
			
			DetectMoleculesEvent -= DetectLigand;
			DetectMoleculesEvent += RemoveLigands;
		}
	}
	
	void CheckLigandAttractees()
	{
		for (int i = 0; i < ligandAttractees.Length; i++)
		{
			if (ligandAttractees[i] != null)
			{
			}
		}
	}
	
	public void AcceptLigand(STMolecule temp, int index)
	{
		if (_pullLigands)
		{
			if (bonded[index] == null)
			{
				// The ligand stops steering, takes the slot, is snapped and parented to its
				// detector, and that slot's attractee is released.
				temp.sBehavior.SeekOff();
				temp.useSteering = false;
				openSlots--;
				bonded[index] = temp;
				temp.transform.position = ligandDetectors[index].position;
				TriggerBindLigandEvent(temp.gameObject);
				
				temp.transf.parent = ligandDetectors[index];

				if (ligandAttractees[index] != null)
				{
					ligandAttractees[index].beingPulled = false;
					ligandAttractees[index].sBehavior.target = null;
					ligandAttractees[index].sBehavior.SeekOff();
					ligandAttractees[index] = null;
				}

			}
			
			// The release time is set only when both sites are full. Example: the second Ach binds
			// at 30 s with bondLength 10, so bondedTimer is 40; with one site full it stays
			// Infinity.
			if (bonded[0] != null && bonded[1] != null)
			{
				bondedTimer = (Time.timeSinceLevelLoad + bondLength);
			}
			else
			{
				bondedTimer = Mathf.Infinity;
			}
			
			
		}
		
		
		
	}
	
	public void RemoveLigands()
	{
		// Once bondedTimer passes, each bound ligand returns to the pool with steering on, goes on
		// the ignore list so DetectLigand skips it, frees its slot and clears any matching
		// attractee.
		if (bondedTimer < Time.timeSinceLevelLoad)
		{
			for (int i = 0; i < bonded.Length; i++)
			{
				if (bonded[i] != null)
				{
					bonded[i].useSteering = true;
					
					
					bonded[i].transf.parent = pool.transform;
					bonded[i].beingPulled = false;
					bonded[i].sBehavior.target = null;
					openSlots++;
					ignoreMolecules.Add(new ignoreMolecule(bonded[i], Time.timeSinceLevelLoad, 10));
					
					for (int j = 0; j < ligandAttractees.Length; j++)
					{
						if (ligandAttractees[j] == bonded[i])
						{
							ligandAttractees[j] = null;
						}
					}
					
					bonded[i] = null;
				}
			}
			
			DetectMoleculesEvent += DetectLigand;
			DetectMoleculesEvent -= RemoveLigands;
			
			if (_pullLigands)
			{
				PullNearestLigandEvent += PullNearestParticle;
			}
		}
	}
	
	
	public void InitializeBlockingInterface()
	{
		// One toxin site. With toxinBondLength at Infinity, AcceptToxin sets toxinBondedTimer to
		// Infinity and RemoveToxin's time check cannot pass.
		toxinBindingSlots = 1;
		toxinOpenSlots = toxinBindingSlots;
		
		toxinsBonded = new STMolecule[toxinBindingSlots];
		toxinBondedTimer = Time.timeSinceLevelLoad;
		toxinBondLength = Mathf.Infinity;
		
		
		toxinDetectors = new Transform[toxinBindingSlots];
		blocked = false;
		
		toxinDetectors[0] = transform.FindChild("ExtraCellularToxinDetector0");
	}
	
	public void DetectToxin()
	{
		// Mirrors DetectLigand for the toxin site: any DTC within 0.25 that is not ignored binds,
		// and with no free site detection swaps to RemoveToxin.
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
							if (m.type == ParticleFactory.ParticleEnum.DTC)
							{
								AcceptToxin(m, detector);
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
	
	public void AcceptToxin(STMolecule temp, int index)
	{
		
		if (toxinsBonded[index] == null)
		{	
			temp.sBehavior.AllOff();
			toxinOpenSlots--;
			toxinsBonded[index] = temp;
			temp.transform.position = toxinDetectors[index].position;
			// blocked keeps OpenClose from opening the gate.
			blocked = true;
			
		}
		
		
		if (toxinsBonded[0] != null)
		{
			toxinBondedTimer = (Time.timeSinceLevelLoad + toxinBondLength);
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
					// The toxin gets a target mirrored away from the channel before being
					// destroyed. Example: toxin at (1,0,0), channel at (0,0,0) gives targetPos
					// (2,0,0).
					toxinsBonded[i].sBehavior.targetPos = toxinsBonded[i].transform.position + (toxinsBonded[i].transform.position - transform.position);
					toxinsBonded[i].sBehavior.SeekVelocityOn();
					toxinsBonded[i].sBehavior.Update();
					toxinOpenSlots++;
					Destroy(toxinsBonded[i].gameObject);
					toxinsBonded[i] = null;
				}
			}
			
			DetectMoleculesEvent += DetectToxin;
			DetectMoleculesEvent -= RemoveToxin;
		}
	}

}
