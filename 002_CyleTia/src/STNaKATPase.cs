/*
 * Models a sodium-potassium ATPase pump with two Na slots on one side, three K slots on the other,
 * and one ATP slot. An ouabain toxin can block it. Each unpaused frame, Update runs the base pump
 * logic only while unblocked, then runs toxin detection and release. When the base sets
 * passingMolecule, Update releases every molecule held under the binding sites, clears all solute
 * slots and resets the animation, once per pass. Blocking also suppresses DetectATP, so a blocked
 * pump takes no new ATP.
 */
#region USING_DIRECTIVES

using UnityEngine;

#endregion

public class STNaKATPase : STATPase, STBlockingToxinInterface
{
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
	protected override void Awake ()
	{
		base.Awake ();
		InitializeBlockingInterface ();
	}

	protected override void Start ()
	{
		base.Start ();	

		// This relies on the base class having already allocated soluteTypes, soluteBindingSlots,
		// soluteOpenSlots and soluteDetectors with at least two entries.
		soluteTypes [0] = soluteLeftType = ParticleFactory.ParticleEnum.Na;
		soluteTypes [1] = soluteRightType = ParticleFactory.ParticleEnum.K; 
		
		soluteBindingSlots [0] = soluteLeftBindingSlots = 2;
		soluteBindingSlots [1] = soluteRightBindingSlots = 3;

		bondedSoluteLefts = new STMolecule [soluteLeftBindingSlots];
		bondedSoluteRights = new STMolecule [soluteRightBindingSlots];

		soluteOpenSlots [0] = soluteLeftOpenSlots = soluteLeftBindingSlots;
		soluteOpenSlots [1] = soluteRightOpenSlots = soluteRightBindingSlots;

		soluteDetectors [0] = transform.FindChild ("sodiumBind");
		soluteDetectors [1] = transform.FindChild ("pottasiumBind");

		ATPBindingSlots = 1;
		bondedATPs = new STMolecule[ATPBindingSlots];
		ATPOpenSlots = ATPBindingSlots;

		// Runs a second time after Awake, resetting the toxin state and the detector lookup at
		// Start time.
		InitializeBlockingInterface();

	}
	
	protected override void Update ()
	{		
		if (!SimulationManager.singleton.paused && !SimulationManager.singleton.softPause) {

			if(!blocked)
			{
				base.Update();
			}

			// Runs even while blocked, since this is the only place a bound toxin can be released.
			ProcessBlockingInterface();


			if (passingMolecule) {				
				for (int i = 0; i < soluteDetectors.Length; i++) {			
					for (int s = 0; s < soluteDetectors[i].transform.childCount; s++) {
						// Molecules sit two levels below each detector, as children of the
						// detector's child transforms.
						for (int c = 0; c < soluteDetectors[i].transform.GetChild(s).childCount; c++) {
							m = soluteDetectors [i].transform.GetChild (s).GetChild (c).GetComponent<STMolecule> ();
							if (m != null) {		
								// Restores the molecule's charge from its Particle component
								// before it goes back to the pool.
								m.charge = m.GetComponent<Particle>().Charge;
								m.transform.parent = pool.transform;
								m.useSteering = true;
								PassMolecule (m);
								// PassMolecule removes the child from this list, so the index is
								// stepped back to avoid skipping the child that shifts into its
								// place.
								c--;
							}
						}
						// Returns each binding transform to its rest position for the next cycle.
						soluteDetectors[i].transform.GetChild(s).localPosition = Vector3.zero;
						
					}
				}
				
				for (int i = 0; i < bondedSoluteLefts.Length; i++) {
					// One slot is freed for each array entry, whether or not it was filled. With
					// no open Na slots, the two entries bring soluteLeftOpenSlots back to 2.
					soluteLeftOpenSlots++;
					bondedSoluteLefts [i] = null;
				}
				
				for (int i = 0; i < bondedSoluteRights.Length; i++) {
					soluteRightOpenSlots++;
					bondedSoluteRights [i] = null;
				}
				
				animationScript.closeChannel = true;
				animationScript.setupTransport = true;
				
				// Clearing the flag makes this release block run only once per pass.
				passingMolecule = false;
				
				colorController.ActiveTransporterDeactivate();

				

				

			}
		}
	}

	protected override void DetectATP ()
	{
		if (!blocked) {
			base.DetectATP ();
		}
	}
	#endregion

	#region BLOCKING_INTERFACE
	public void InitializeBlockingInterface()
	{	
		toxinBindingSlots = 1;
		toxinOpenSlots = toxinBindingSlots;
		toxinsBonded = new STMolecule[toxinBindingSlots];
		toxinBondedTimer = Time.timeSinceLevelLoad;
		toxinBondLength = float.PositiveInfinity;
		toxinDetectors = new Transform[toxinBindingSlots];
		
		blocked = false;
		
		toxinDetectors[0] = transform.FindChild("ExtraCellularToxinDetector0");
	}

	/// <summary>
	/// Both steps run every frame, unlike the channel, which swaps them on an event. RemoveToxin's
	/// timer check keeps releases from happening early.
	/// </summary>
	public void ProcessBlockingInterface()
	{		
		DetectToxin();
		RemoveToxin();
	}

	public void DetectToxin()
	{
		if(toxinOpenSlots > 0)
		{
			for(int i = 0; i < toxinDetectors.Length; i++)
			{
				if(toxinsBonded[i] == null)
				{
					hits = ColliderRegionManager.singelton.OverlapSphere(toxinDetectors[i].GetComponent<SteeringColliderGizmo>().collider, .25f);
					for (int h = 0; h < hits.Count; h++) {
						m = hits[h].owner.GetComponent<STMolecule>();				
						if(m != null && !ignoreMolecules.Exists(iM=>iM.molecule == m) && m.type == ParticleFactory.ParticleEnum.Ouabain)
						{
							AcceptToxin(m, i);
						}
					}
				}
			}
		}
	}
	
	public void AcceptToxin(STMolecule m, int index)
	{
		if(toxinsBonded[index] == null)
		{
			m.sBehavior.AllOff();
			toxinOpenSlots--;
			toxinsBonded[index] = m;
			m.transform.position = toxinDetectors[index].position;
			// Binding a toxin also asks the animation to close before the pump is marked blocked.
			animationScript.closeChannel = true;
			blocked = true;
		}

		if(toxinsBonded[0] != null)
		{
			// Because toxinBondLength is infinite, the release time is infinite as well, so
			// RemoveToxin never fires unless toxinBondLength is changed.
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
					// Points the toxin away from the pump by reflecting its position through
					// itself, then destroys it in the same call.
					toxinsBonded[i].sBehavior.targetPos = toxinsBonded[i].transform.position + (toxinsBonded[i].transform.position - transform.position); 
					toxinsBonded[i].sBehavior.SeekVelocityOn();
					toxinsBonded[i].sBehavior.Update();
					toxinOpenSlots++;
					Destroy(toxinsBonded[i].gameObject);
					toxinsBonded[i] = null;
				}
			}
		}
	}	

	#endregion

}
