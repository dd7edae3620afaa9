/*
 * Turns the ATP pump into a calcium pump with one calcium slot and one ATP slot, stepping only
 * while the simulation is not paused. After calcium is released it re-arms ATP pulling and
 * detection, so the cycle of binding ATP, binding calcium and transporting repeats.
 */
using UnityEngine;

public class STCaATPase : STATPase {

	protected override void Awake ()
	{
		base.Awake ();
	}

	protected override void Start ()
	{
		base.Start ();
		
		// Only index 0 of the two-entry arrays allocated by the base Start is filled.
		// soluteOpenSlots[1] stays 0, so DetectMolecules never reads the unset soluteDetectors[1].
		this.soluteTypes [0] = this.soluteLeftType = ParticleFactory.ParticleEnum.Ca;

		this.soluteBindingSlots [0] = this.soluteLeftBindingSlots = 1;
		this.bondedSoluteLefts = new STMolecule[this.soluteLeftBindingSlots];
		this.soluteOpenSlots [0] = this.soluteLeftOpenSlots = this.soluteLeftBindingSlots;
		this.soluteDetectors [0] = this.transform.FindChild ("calciumBind");

		this.ATPBindingSlots = 1;
		this.bondedATPs = new STMolecule[this.ATPBindingSlots];
		this.ATPOpenSlots = this.ATPBindingSlots;

		this.firstDetectionRadius = 5;
	}



	protected override void Update ()
	{
		if (!SimulationManager.singleton.paused && !SimulationManager.singleton.softPause)
		{
			base.Update ();
		}
	}

	public override void AddToMembrane (Membrane m, int mIndex)
	{
		base.AddToMembrane (m, mIndex);
		// Turned 180 degrees about z after the base places it.
		this.transform.Rotate(0, 0, 180);
	}

	protected override void DetectMolecules ()
	{
		for (int j = 0; j < this.soluteOpenSlots.Length; j++)
		{
			if (this.soluteOpenSlots[j] > 0)
			{
				// Uses a 0.45 binding sphere, slightly larger than the base 0.35.
				hits = ColliderRegionManager.singelton.OverlapSphere(this.soluteDetectors[j].GetComponent<SteeringColliderGizmo>().collider, 0.45f);
				
				for (int i = 0; i < hits.Count; i++)
				{
				
					m = hits[i].owner as STMolecule;
				
					if (m != null)
					{
						if (m.type == this.soluteLeftType && !this.ignoreMolecules.Exists (delegate (MoleculeInterationObject.ignoreMolecule iM) {return iM.molecule == m;}))
						{
							if (this.soluteLeftOpenSlots > 0 && !m.transform.IsChildOf(this.transform))
							{
								this.BondMolecule(m, this.bondedSoluteLefts, ref this.soluteLeftOpenSlots);
								// GetChild takes the slot count after BondMolecule has decremented
								// it: with one slot, 1 becomes 0, so the calcium is parked on
								// child 0 of calciumBind.
								m.transform.position = this.soluteDetectors[j].GetChild(this.soluteLeftOpenSlots).position;
								m.transform.parent = this.soluteDetectors[j].GetChild(this.soluteLeftOpenSlots);
								// Binding calcium ends solute detection and queues
								// TransportMolecules on PassEvent, which acts once both solute
								// open-slot counts are 0.
								this.DetectMoleculesEvent -= this.DetectMolecules;
								this.PassEvent += this.TransportMolecules;
							}
						}
						else if (m.type == this.soluteRightType)
						{
							if(m.transform.position.x > this.transform.position.x && this.soluteRightOpenSlots > 0 && !m.transform.IsChildOf(this.transform))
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
		CheckAttractees ();
	}

	protected override void DetectATP()
	{
		base.DetectATP ();
	}
			
	protected override void TriggerFirstSoluteRelease(int index)
	{
		base.TriggerFirstSoluteRelease(index);
		
		// Re-arms the ATP stage after the calcium is removed, pulling only when PullParticles is
		// set.
		if (this.PullParticles)
		{
			this.firstRegionDetectingFrom = membrane.insideRegion;
			this.PullNearestATPEvent += this.PullNearestParticle;
		}
		
		this.DetectMoleculesEvent += this.DetectATP;
	}
}
