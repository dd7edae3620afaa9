/*
 * Drives slot objects that detect and pull solute molecules. Each Update expires old ignore
 * entries, runs the detection event, then asks the pull event for the nearest eligible molecule
 * inside firstDetectionRadius. A non-null result becomes firstAttractee and unhooks the pull
 * handler until a subclass re-arms it. Destruction callbacks clear the attractee fields, and
 * ReleaseAttractees stops their seeking.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Behaviors.Steering;

public class MoleculeInterationObject : MembraneObject
{
	public delegate void IonStuffDelegate();
	public delegate STMolecule PullNearestParticleDelegate(ParticleFactory.ParticleEnum solute, Region region, GameObject go, List<SteeringCollider> hits);
	
	public event IonStuffDelegate DetectMoleculesEvent;
	protected event PullNearestParticleDelegate PullNearestParticleEvent;
	
	public transportControlScript animationScript;

	
	public ParticleFactory.ParticleEnum firstSolute;
	public ParticleFactory.ParticleEnum secondSolute;
	
	// the particles att'd by the affinity site AFTER the detection method
	public STMolecule firstAttractee;
    protected STMolecule secondAttractee;

	protected GameObject pool;
	protected STMolecule m;
	
	protected float firstDetectionRadius;
	
	protected GameObject firstDetectingGameObject;
	protected Region firstRegionDetectingFrom;
	
	public SteeringCollider steeringCollider;


	public Transform[] soluteDetectors;
	protected float pullTimer;
	protected List<SteeringCollider> hits;

	/// <summary>
	/// Molecules that pulling and subclass detection skip until their timeout expires.
	/// </summary>
	public List<ignoreMolecule> ignoreMolecules = new List<ignoreMolecule>();


	public struct ignoreMolecule
	{
		public STMolecule molecule;
		public float startTime;
		public float howLong;

		public ignoreMolecule(STMolecule m, float startTime, float howLong)
		{
			this.molecule = m;
			this.startTime = startTime;
			this.howLong = howLong;
		}
	}
	
	protected override void Awake()
	{
		base.Awake ();
		animationScript = GetComponent<transportControlScript>();
		animationScript.Reset();
		steeringCollider = new SteeringCollider(name, this);
		// Pull candidates come from a 10-unit overlap sphere around this object's steering
		// collider.
		firstDetectionRadius = 10f;
	}

	protected override void Start()
	{
		base.Start ();
		
		pool = GameObject.Find ("Pooled Objects");
	}
	
	protected override void Update()
	{
		base.Update ();

		CheckIgnoreList();
		
		if(DetectMoleculesEvent != null)
			DetectMoleculesEvent();
		
		
		if(PullNearestParticleEvent != null)
		{
			if(firstRegionDetectingFrom == null)
				Debug.LogError("FirstRegionDetectingFrom = "+firstRegionDetectingFrom);
			// The returned value overwrites firstAttractee even when it is null.
			firstAttractee = 
				PullNearestParticleEvent(firstSolute, firstRegionDetectingFrom, firstDetectingGameObject, ColliderRegionManager.singelton.OverlapSphere(steeringCollider, firstDetectionRadius));
		}
		
		if(firstAttractee != null)
		{
			// Unhooking here means each arming yields at most one pull. The destroy callback is
			// removed before it is added so it is never registered twice.
			PullNearestParticleEvent -= PullNearestParticle;
			// unhook any stuff added later
			firstAttractee.OnDestroyEvent -= FirstAttracteeDestroyed;
			firstAttractee.OnDestroyEvent += FirstAttracteeDestroyed;
		}
	}

	/// <summary>
	/// Returns null when the region holds none of the type. Otherwise it picks, by distance to
	/// target, the closest hit that matches the type, is not already pulled, sits directly under
	/// the pool object, is not a child of this object, is not ignored, and is listed in the region.
	/// The chosen molecule is then set seeking target, and pullTimer restarts.
	/// </summary>
	protected STMolecule PullNearestParticle(ParticleFactory.ParticleEnum type, Region region, GameObject target, List<SteeringCollider> hits)
	{
		STMolecule nearest =null;
		float distance = float.PositiveInfinity;

		if(region == null)
		{
			Debug.Log("Region: " + name  + ", " +type.ToString());
			Debug.Log(region);
			Debug.Log(membrane.insideRegion);
			Debug.Log(membrane.outsideRegion);
		}
		
		if(region.getParticleCount(type) > 0)
		{
			
			
			for(int i = 0; i < hits.Count; i++)
			{

				
				m = hits[i].owner as STMolecule;
				if(m != null)
				if(m.type == type && !m.beingPulled && m.transf.parent == pool.transform && !m.transform.IsChildOf(transform)
				   && !ignoreMolecules.Exists(iM => iM.molecule == m) && region.particlesEnum.ContainsKey(type) && region.particlesEnum[type].Contains(m))
				{
					float dist = Vector3.Distance(target.transform.position, m.transform.position);
					if(dist < distance)
					{
						distance = dist;
						nearest = m;
					}
				}
			}
			if(nearest != null)
			{
				m = nearest;
				
				m.beingPulled = true;
				m.sBehavior.target = target;
				m.sBehavior.SeekOn();
				pullTimer = Time.timeSinceLevelLoad;
				
				return m;
			}
		}
		return null;
	}

	protected void FirstAttracteeDestroyed()
	{
		firstAttractee = null;
	}
	
	protected void SecondAttracteeDestroyed()
	{
		if(secondAttractee != null)
		{
			secondAttractee.OnDestroyEvent -= SecondAttracteeDestroyed;
		}
		secondAttractee = null;
	}
	
	protected virtual void ReleaseAttractees()
	{
		if(firstAttractee != null)
		{
			firstAttractee.OnDestroyEvent -= FirstAttracteeDestroyed;
			firstAttractee.sBehavior.SeekOff ();
			firstAttractee.sBehavior.target = null;
			firstAttractee.beingPulled = false;
			firstAttractee = null;
		}
		if(secondAttractee != null)
		{
			secondAttractee.sBehavior.SeekOff();
			secondAttractee.sBehavior.target = null;
			secondAttractee.beingPulled = false;
			secondAttractee = null;
		}
	}
	
	public virtual void DetectIons()
	{
		
	}

	protected void CheckIgnoreList()
	{
		// Entries expire once their howLong has passed; an entry started at 10 with howLong 5 goes
		// at 15 or later. Decrementing i re-checks the element that shifted into the removed slot.
		for(int i = 0; i < ignoreMolecules.Count; i ++)
		{

			if(Time.timeSinceLevelLoad - ignoreMolecules[i].startTime >= ignoreMolecules[i].howLong)
			{
				ignoreMolecules.RemoveAt(i);
				i --;
			}
		}
	}
}
