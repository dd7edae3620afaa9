/*
 * Drives an ATP-powered pump. While ATP slots are open, it pulls the nearest inside ATP toward its
 * ATPDetector and binds any ATP touching it. Once the ATP slots are full, it opens and hands
 * detection over to solutes. Stages switch by swapping handlers on DetectMoleculesEvent and
 * PullNearestATPEvent. After the inherited TransportMolecules runs, the bound ATPs return to the
 * pool and their slots reopen.
 */
using UnityEngine;

public class STATPase : STActiveTransporter {

	public int ATPBindingSlots;
	/// <summary>
	/// Counts down from ATPBindingSlots as BondMolecule fills bondedATPs, and back up in RemoveATP;
	/// 0 means the pump is charged.
	/// </summary>
	public int ATPOpenSlots;
	public STMolecule[] bondedATPs;
	public Transform[] ATPDetectors;
	public STMolecule ATPAttractee;
	private float ATPDetectionRadius;
	
	protected event MoleculeInterationObject.PullNearestParticleDelegate PullNearestATPEvent;

	protected override void Awake ()
	{
		base.Awake ();
		this.PullNearestATPEvent += this.PullNearestParticle;
		this.DetectMoleculesEvent += this.DetectATP;
	}

	protected override void Start()
	{
		base.Start ();
		this.ATPDetectors = new Transform[1];
		this.ATPDetectors[0] = this.transform.FindChild ("ATPDetector");
		this.ATPDetectionRadius = 15;
	}

	protected override void Update ()
	{
		if (ATPOpenSlots > 0)
		{
			if (this.ATPAttractee == null && this.PullNearestATPEvent != null)
			{
				// Searches a 15-unit sphere around the ATP detector for inside-region ATP to steer
				// toward it, far wider than the 0.5 binding sphere in DetectATP.
				this.ATPAttractee = this.PullNearestATPEvent (ParticleFactory.ParticleEnum.ATP, this.membrane.insideRegion, this.ATPDetectors[0].gameObject, ColliderRegionManager.singelton.OverlapSphere (this.ATPDetectors[0].GetComponent<SteeringColliderGizmo>().collider, this.ATPDetectionRadius));

			}
		
			if (this.ATPAttractee != null)
			{
				// Once an ATP is being pulled, searching stops. Removing the destroy handler
				// before adding it keeps it from being subscribed twice across frames.
				this.PullNearestATPEvent -= this.PullNearestParticle;
				this.ATPAttractee.OnDestroyEvent -= this.ATPAttracteeDestroyed;
				this.ATPAttractee.OnDestroyEvent += this.ATPAttracteeDestroyed;
			}
		}
		base.Update ();
	}

	private void ATPAttracteeDestroyed()
	{
		this.ATPAttractee = null;
	}

	protected virtual void DetectATP()
	{
		if (ATPOpenSlots > 0)
		{
			for (int j = 0; j < ATPDetectors.Length; j++)
			{
				hits = ColliderRegionManager.singelton.OverlapSphere(ATPDetectors[j].GetComponent<SteeringColliderGizmo>().collider, 0.5f);
				
				for (int i = 0; i < hits.Count; i++)
				{
					m = hits[i].owner as STMolecule;

					if (m != null && m.type == ParticleFactory.ParticleEnum.ATP && !this.ignoreMolecules.Exists (delegate (MoleculeInterationObject.ignoreMolecule iM) { return iM.molecule == m;}))
					{
						// DetectATP unsubscribes itself on each bind. Below, it switches to solute
						// detection when full, or is re-added at once while ATP slots remain open.
						this.DetectMoleculesEvent -= this.DetectATP;

						// BondMolecule fills the first null entry and decrements ATPOpenSlots. The
						// ATP is then snapped to the detector and parented under it.
						this.BondMolecule(m, this.bondedATPs, ref this.ATPOpenSlots);
						m.transform.position = ATPDetectors[j].position;
						m.transform.parent = this.ATPDetectors[j];

						// When full, the ATP still being pulled is let go, and solute pulling and
						// detection start from the inside region through soluteDetectors[0].
						if (ATPOpenSlots == 0)
						{
							this.animationScript.openChannel = true;

							if(this.ATPAttractee != null)
							{
								this.ATPAttractee.beingPulled = false;
								this.ATPAttractee.sBehavior.SeekOff();
								this.ATPAttractee.sBehavior.target = null;
								this.ATPAttractee = null;
							}

							this.drawNetForceIndicators = true;
							this.colorController.ActiveTransporterActivate();

							//	Pull inside solutes
							this.firstRegionDetectingFrom = membrane.insideRegion;
							this.firstDetectingGameObject = this.soluteDetectors[0].gameObject;	
							if(this.PullParticles)
							{
								this.PullNearestParticleEvent += this.PullNearestParticle;
							}

							this.DetectMoleculesEvent += this.DetectMolecules;
						}
						else
						{
							// Slots remain, so both ATP stages are re-armed for the next ATP.
							this.firstRegionDetectingFrom = membrane.insideRegion;
							this.PullNearestATPEvent += this.PullNearestParticle;
							this.DetectMoleculesEvent += this.DetectATP;
						}
					}
				}
			}
		}
	}

	protected override void TransportMolecules()
	{
		base.TransportMolecules();

		this.RemoveATP ();
	}

	/// <summary>
	/// Frees each bound ATP: it restores and runs steering once, moves the ATP under the pool and
	/// ignores it with the current time and 5.0f so it is not rebound at once. It then reopens the
	/// slot.
	/// </summary>
	public void RemoveATP() 

	{

		for (int i = 0; i < this.bondedATPs.Length; i++) 

		{

			if(this.bondedATPs[i] != null)

			{

				this.bondedATPs[i].sBehavior.target = null;

				this.bondedATPs[i].beingPulled = false;

				this.bondedATPs[i].useSteering = true;

                this.bondedATPs[i].sBehavior.Update();

                this.bondedATPs[i].transf.parent = pool.transform;



				this.ignoreMolecules.Add(new MoleculeInterationObject.ignoreMolecule(this.bondedATPs[i],

					Time.timeSinceLevelLoad, 5.0f));



				this.ATPOpenSlots++;



				this.bondedATPs[i] = null;

			}

		}

	}



	public void ConvertATP() {

	}



	public void ReleasePhosphate() {

	}
}
