/*
 * Hydrolyses solute molecules that reach a single detector child on the outside face of its
 * membrane. Every unpaused frame, the base update runs DetectIons, which destroys a matching
 * molecule and then checks how the current pull is going. A pull can time out, the molecule can
 * leave the outside region, or it can be taken off the pool. Each of these re-arms pulling when
 * PullLigands is on.
 */
using UnityEngine;
using Behaviors.Steering;

public class AchEsterase : MoleculeInterationObject 
{
	bool pullLigands;
	public bool detectLigands = true;

	/// <summary>
	/// Switching from false to true adds PullNearestParticle to the pull event. Setting false
	/// leaves any pending handler in place and only stops later re-arming.
	/// </summary>
	public bool PullLigands
	{
		get{return pullLigands;}
		set{
			if(value != pullLigands && value == true)
				PullNearestParticleEvent += new PullNearestParticleDelegate(PullNearestParticle);
			pullLigands = value;
		}
	}

	protected  override void Awake()
	{

		base.Awake ();
	}
	// Use this for initialization
	protected override void Start ()
	{
		base.Start ();

		// One detector is used. Its object is also the pull target, so pulled molecules seek the
		// point where they get hydrolysed.
		soluteDetectors = new Transform[1];
		soluteDetectors[0] = transform.FindChild("FauxDetector0");

		firstRegionDetectingFrom = membrane.outsideRegion;
		firstDetectingGameObject = soluteDetectors[0].gameObject;

		DetectMoleculesEvent += DetectIons;
	
	}
	
	// Update is called once per frame
	protected override void Update () 
	{
		// Skipping base.Update while either pause flag is set freezes ignore-list expiry,
		// detection and pulling together.
		if(!SimulationManager.singleton.paused && !SimulationManager.singleton.softPause)
			base.Update ();
	}
	public override void AddToMembrane(Membrane m, int mIndex)
	{
		base.AddToMembrane(m, mIndex);
		transform.Rotate(0,0, -180);
	}

	public override void DetectIons()
	{
		if(detectLigands)
		{
			base.DetectIons ();
			for(int w =0; w < soluteDetectors.Length; w ++)
			{
				// Only molecules within 0.25 units of this detector's collider are candidates.
				hits = ColliderRegionManager.singelton.OverlapSphere(soluteDetectors[w].GetComponent<SteeringColliderGizmo>().collider, 0.25f);
				for(int i = 0; i < hits.Count; i ++)
				{
					if(hits[i].owner != null)
					{
						m = hits[i].owner as STMolecule;
						// A molecule already parented to the detector is skipped, as are molecules
						// still on the ignore list or outside the outer region.
						if(m != null && !ignoreMolecules.Exists(iM => iM.molecule == m)
						   && m.type == firstSolute && membrane.outsideRegion.ContainsParticle(m) && m.transform.parent != soluteDetectors[w])
						{
							Hydrolyze(m);
							// Hydrolyze has just re-added this handler if more of the solute
							// remain outside, so after this removal detection continues only in
							// that case.
							DetectMoleculesEvent -= DetectIons;
						}
					}
				}
			}
			CheckAttractees ();
		}
	}

	void CheckAttractees()
	{
		if(firstAttractee != null)
		{
			// A pull lasting over 7 seconds is abandoned. The molecule is ignored for 5 seconds so
			// the next pull picks a different one.
			if(Time.timeSinceLevelLoad - pullTimer > 7f)
			{
				ignoreMolecules.Add (new ignoreMolecule(firstAttractee, Time.timeSinceLevelLoad, 5f));
				firstAttractee.sBehavior.SeekOff();
				firstAttractee.sBehavior.target = null;
				firstAttractee.beingPulled = false;
				firstAttractee = null;
				
				if(PullLigands)
					PullNearestParticleEvent += PullNearestParticle;
				
			}
			else if(!membrane.outsideRegion.ContainsParticle(firstAttractee))
			{
				firstAttractee.sBehavior.SeekOff();
				firstAttractee.sBehavior.target = null;
				firstAttractee.beingPulled = false;
				firstAttractee = null;
				
				if(PullLigands)
					PullNearestParticleEvent += PullNearestParticle;
			}
			else if(firstAttractee.transf.parent != pool.transform && PullLigands)
			{
				PullNearestParticleEvent += PullNearestParticle;
			}
		}
	}

	void Hydrolyze(STMolecule m)
	{
		firstAttractee = null;

		if(membrane.outsideRegion.getParticleCount(m.type) > 0)
		{
			DetectMoleculesEvent += DetectIons;

			if(PullLigands)
				PullNearestParticleEvent += PullNearestParticle;
		}

		Destroy(m.gameObject);
	}
}
