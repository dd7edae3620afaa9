/*
 * Models a voltage-gated potassium channel that opens when the membrane charge rises above -20 and
 * that a TEA toxin can block. Each unpaused frame, Update runs ProcessGate to set voltageGateOpen
 * from the membrane charge before the base update. OpenClose turns that flag into open or close
 * handlers queued on OnOpenEvent and OnCloseEvent. While open, DetectIons pulls one matching
 * molecule from inside the membrane onto the detector, and EndPass releases it through Transport.
 * DetectToxin and RemoveToxin take turns on DetectMoleculesEvent, so only one of them runs at a
 * time.
 */
#region USING_DIRECTIVES

using UnityEngine;


#endregion

public class STKVGChannel : STChannel, VoltageGateInterface, STBlockingToxinInterface
{
	/// <summary>
	/// The sibling Animation component, fetched in Start.
	/// </summary>
	Animation anim;
	MagnetGizmo magnet;

	public bool canOpen = true;
	public bool canClose = true;

	# region VOLTAGE_GATE_INTERFACE
	public int localCharge { get; set; }
	public int openThreshold { get; set; }
	public bool voltageGateOpen { get; set; }
	public VoltageTracker voltageTracker { get; set; }
	public float timeOpen { get; set; }
	public float timer { get; set; }
	public bool timerGateOpen { get; set; }
	#endregion

	#region BLOCKING_TOXIN_INTERFACE
	public int toxinBindingSlots { get; set; }
	public int toxinOpenSlots { get; set; }
	public STMolecule[] toxinsBonded { get; set; }
	public float toxinBondedTimer { get; set; }
	public float toxinBondLength { get; set; }
	public Transform[] toxinDetectors { get; set; }
	public bool blocked { get; set; }
	#endregion
	#region MONOBEHAVIORS
	/// <summary>
	/// The blocking slots and gate values are set here and then reset again in Start, so the toxin
	/// timestamp comes from Start time.
	/// </summary>
	protected override void Awake ()
	{
		base.Awake ();
		InitializeBlockingInterface ();
		ActivateGate ();
		EndTransportEvent += EndPass;
	}

	protected override void Start ()
	{
		base.Start ();
		InitializeBlockingInterface ();
		ActivateGate();
		animationScript = GetComponent<transportControlScript>();
		anim = GetComponent<Animation>();
		// Only one detector is used, replacing whatever array the base class set up.
		soluteDetectors = new Transform[1];
		soluteDetectors[0] = transform.FindChild("firstSoluteDetector0");
		// Toxin detection starts at Start; DetectToxin later swaps itself for RemoveToxin once
		// every slot is filled.
		DetectMoleculesEvent += DetectToxin;

		firstDetectionRadius = 20;
	}

	public override void AddToMembrane(Membrane m, int mIndex)
	{
		base.AddToMembrane(m, mIndex);
		// Turns the channel half a turn about z after the base class has placed it, reversing its
		// orientation on the membrane.
		transform.Rotate(0, 0, -180);

	}


	protected override void Update ()
	{

		// Gate state is only updated while the simulation is running, so a paused channel keeps
		// its last voltageGateOpen value.
		if (!SimulationManager.singleton.paused && !SimulationManager.singleton.softPause) {
			ProcessGate();
			base.Update ();
		}


	}
	#endregion
	#region ION_STUFF
	/// <summary>
	/// Only molecules of firstSolute that are inside the membrane's inside region, not in
	/// ignoreMolecules and not already parented to this detector can pass.
	/// </summary>
	public override void DetectIons ()
	{
		base.DetectIons ();
		for (int i = 0; i < soluteDetectors.Length; i++) {
			hits = ColliderRegionManager.singelton.OverlapSphere (soluteDetectors [i].GetComponent<SteeringColliderGizmo> ().collider, .25f);
			for (int h = 0; h < hits.Count; h++) {
				m = hits [h].owner.GetComponent<STMolecule> ();
				if (m!=null && 
				    !ignoreMolecules.Exists (iM => iM.molecule == m) &&
				    m.type == firstSolute && 
				    membrane.insideRegion.ContainsParticle (m) && 
				    m.transform.parent != soluteDetectors [i]) {
					// At most one molecule passes per call. DetectIons then unsubscribes itself,
					// so nothing else is taken until OnOpen subscribes it again.
					PassMolecule (m);
					DetectMoleculesEvent -= DetectIons;
					CheckAttractees ();
					return;
				}
			}
		}
		CheckAttractees ();
	}

	/// <summary>
	/// Releases the current attractee in three cases: it has been pulled for more than 7 seconds,
	/// which also adds it to ignoreMolecules; it has left the inside region; or something other
	/// than the pool has taken it as a child. If the channel is still open, pulling is subscribed
	/// again so that a new particle is sought.
	/// </summary>
	void CheckAttractees ()
	{
		if (firstAttractee != null) {
			if (Time.timeSinceLevelLoad - pullTimer > 7) {
				ignoreMolecules.Add (new ignoreMolecule (firstAttractee, Time.timeSinceLevelLoad, 5));
				firstAttractee.sBehavior.SeekOff ();
				firstAttractee.sBehavior.target = null;
				firstAttractee.beingPulled = false;
				firstAttractee = null;
				if (open) {
					PullNearestParticleEvent += PullNearestParticle;
				}
			} else if (!membrane.insideRegion.ContainsParticle (firstAttractee)) {
				firstAttractee.sBehavior.SeekOff ();
				firstAttractee.sBehavior.target = null;
				firstAttractee.beingPulled = false;
				firstAttractee = null;
				if (open) {
					PullNearestParticleEvent += PullNearestParticle;
				}
			} else if (firstAttractee.transf.parent != pool.transform) {
				firstAttractee.sBehavior.target = null;
				firstAttractee.beingPulled = false;
				firstAttractee = null;
				if (open) {
					PullNearestParticleEvent += PullNearestParticle;
				}
			}
		}

	}

	/// <summary>
	/// Frees every molecule carried on a detector, handing it back to the pool with steering on
	/// before Transport moves it across.
	/// </summary>
	protected override void EndPass (STTransporter transporter)
	{
		for (int i = 0; i < soluteDetectors.Length; i++) {
			for (int c = 0; c < soluteDetectors [i].transform.childCount; c++) {
				m = soluteDetectors [i].transform.GetChild (c).GetComponent<STMolecule> ();
				if (m != null) {					
					m.transform.parent = pool.transform;
					m.useSteering = true;
					Transport (m);
				}
			}
			animationScript.setupRight = true;
		}
		base.EndPass ();
	}

	protected override void OpenClose ()
	{
		// Closing needs canClose and opening needs canOpen. A blocked channel cannot open but can
		// still close.
		if (voltageGateOpen == false && open && canClose) {
			open = false;
			OnCloseEvent += OnClose;
		} else if (!blocked && voltageGateOpen && !open && canOpen) {
			open = true;
			OnOpenEvent += OnOpen;
		}
	}

	#region CHANNEL_FUNCTIONS

	/// <summary>
	/// Re-arms ion detection on each opening and pulls only from the inside, which matches the
	/// inside-region check in DetectIons.
	/// </summary>
	protected override void OnOpen ()
	{
		base.OnOpen ();
		animationScript.setupRight = true;
		PullInsideOnly ();
		
		DetectMoleculesEvent += DetectIons;
		colorController.VoltageOpenChannel();
	}
	protected override void OnClose ()
	{
		open = false;
		
		drawNetForceIndicators = false;
		
		animationScript.closeChannel = true;
		animationScript.setupRight = true;
		
		for (int i = 0; i < soluteDetectors.Length; i++) {
			// Walks the children backwards because reparenting a molecule to the pool removes it
			// from this list. Counting down keeps the remaining indices valid.
			for (int c = soluteDetectors [i].childCount - 1; c >= 0; c--) {
				m = soluteDetectors [i].GetChild (c).GetComponent<STMolecule> ();
				if (m != null) {					
					m.useSteering = true;
					m.transform.parent = pool.transform;
				}
			}
		}
		ReleaseAttractees ();
		
		colorController.VoltageCloseChannel();
		DetectMoleculesEvent -= DetectIons;
		// Unsubscribes itself so this close handler runs once for each close that OpenClose
		// queues.
		OnCloseEvent -= OnClose;
	}
	protected override void PassMolecule (STMolecule temp)
	{
		base.PassMolecule (temp);

		temp.transform.position = soluteDetectors [0].position;
		// Parenting the molecule to the detector lets it ride the transport animation until
		// EndPass releases it.
		temp.transform.parent = soluteDetectors [0];
		animationScript.playRight = true;
	}
	#endregion
	#endregion
	#region VOLTAGE_GATE_INTERFACE
	public void ActivateGate ()
	{
		localCharge = -90;
		openThreshold = -55;
		voltageGateOpen = false;
	}
	/// <summary>
	/// The charge is compared with fixed bounds: -90 and -55 both give closed, and -10 gives open.
	/// Only values above -20 open the gate.
	/// </summary>
	public void ProcessGate()
	{
		localCharge = membrane.charge;

		if(localCharge < -89)
		{
			voltageGateOpen = false;
		}

		else if(localCharge > -20)
		{
			voltageGateOpen = true;
		}

		else
			voltageGateOpen = false;
	}
	#endregion
	#region BLOCKING_INTERFACE
	public void InitializeBlockingInterface()
	{	
		toxinBindingSlots = 1;
		toxinOpenSlots = toxinBindingSlots;
		toxinsBonded = new STMolecule[toxinBindingSlots];
		toxinBondedTimer = Time.timeSinceLevelLoad;
		// An infinite bond length makes AcceptToxin set toxinBondedTimer to Time + Infinity =
		// Infinity. RemoveToxin's check then stays false unless toxinBondLength is changed.
		toxinBondLength = float.PositiveInfinity;
		toxinDetectors = new Transform[toxinBindingSlots];

		blocked = false;

		toxinDetectors[0] = transform.FindChild("ExtraCellularToxinDetector0");
	}

	public void DetectToxin()
	{
		if(toxinOpenSlots > 0)
		{
			for(int i = 0; i < toxinDetectors.Length; i++)
			{
				if(toxinsBonded[i] == null)
				{
					// This samples toxinDetectors[i], so the toxin is found at the extracellular
					// toxin site.
					hits = ColliderRegionManager.singelton.OverlapSphere(toxinDetectors[i].GetComponent<SteeringColliderGizmo>().collider, .25f);
					for (int h = 0; h < hits.Count; h++) {
						m = hits[h].owner as STMolecule;				
						if(m != null && !ignoreMolecules.Exists(iM=>iM.molecule == m) && m.type == ParticleFactory.ParticleEnum.TEA)
						{
							AcceptToxin(m, i);
						}
					}
				}
			}
		}

		else
		{
			// With no open slots left, detection stops and the release check runs on each
			// detection event instead.
			DetectMoleculesEvent -= DetectToxin;
			DetectMoleculesEvent += RemoveToxin;
		}
	}

	public void AcceptToxin(STMolecule m, int index)
	{
		// A slot that is already filled keeps its toxin; the timer below is still recomputed.
		if(toxinsBonded[index] == null)
		{
			m.sBehavior.AllOff();
			toxinOpenSlots--;
			toxinsBonded[index] = m;
			m.transform.position = toxinDetectors[index].position;
			blocked = true;
		}

		if(toxinsBonded[0] != null)
		{
			toxinBondedTimer = Time.timeSinceLevelLoad + toxinBondLength;
		}
		else
		{
			toxinBondedTimer = float.PositiveInfinity;
		}
	}

	public void RemoveToxin()
	{
		if(toxinBondedTimer < Time.timeSinceLevelLoad)
		{
			for(int i = 0; i < toxinsBonded.Length; i++)
			{
				if(toxinsBonded[i] != null)
				{
					// Aims the toxin at a point reflected away from the channel. With the channel
					// at (0,0,0) and the toxin at (1,0,0), the target is (2,0,0). The toxin object
					// is then destroyed in the same call.
					toxinsBonded[i].sBehavior.targetPos = toxinsBonded[i].transform.position + (toxinsBonded[i].transform.position - transform.position); 
					toxinsBonded[i].sBehavior.SeekVelocityOn();
					toxinsBonded[i].sBehavior.Update();
					toxinOpenSlots++;
					Destroy(toxinsBonded[i].gameObject);
					toxinsBonded[i] = null;
				}
			}
			// Swaps back to detection once the slots are freed.
			DetectMoleculesEvent += DetectToxin;
			DetectMoleculesEvent -= RemoveToxin;
		}
	}




	#endregion

}
