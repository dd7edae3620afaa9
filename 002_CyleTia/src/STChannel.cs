/*
 * Base for channels. Each frame it runs the queued OnOpenEvent handlers while open or the
 * OnCloseEvent handlers while closed, then calls the OpenClose hook, which subclasses use to flip
 * open and queue the matching handler. OnOpen and OnClose remove themselves, so each runs once per
 * transition.
 */
using UnityEngine;

public class STChannel : STTransporter {
	
	public event MoleculeInterationObject.IonStuffDelegate OnCloseEvent;
	public event MoleculeInterationObject.IonStuffDelegate OnOpenEvent;

	public bool open;

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();

		this.open = false;
	}

	protected override void Update()
	{
		base.Update();
		
		if (this.open)
		{
			if (this.OnOpenEvent != null)
			{
				this.OnOpenEvent();
			}
		}
		else
		{
			if (this.OnCloseEvent != null)
			{
				this.OnCloseEvent();
			}
		}
		
		this.OpenClose ();
	}

	protected virtual void EndPass()
	{
		if (this.open)
		{
			// Called after a pass to restart ion detection and pulling, but only if the channel is
			// still open.
			this.DetectMoleculesEvent += this.DetectIons;
			this.PullNearestParticleEvent += this.PullNearestParticle;
		}
	}

	protected virtual void EndPass(STTransporter transporter)
	{

	}

	protected virtual void OpenClose()
	{

	}

	protected virtual void OnOpen()
	{
		this.drawNetForceIndicators = true;
		this.animationScript.openChannel = true;
		// Removing itself makes the handler one-shot. An override subscribed through this.OnOpen
		// is the same delegate, so it is removed here too.
		this.OnOpenEvent -= this.OnOpen;
	}

	protected virtual void OnClose()
	{
		this.drawNetForceIndicators = false;
		this.animationScript.closeChannel = true;
		
		for (int j = 0; j < this.soluteDetectors.Length; j++)
		{
			// Walks the children backwards because reparenting a molecule to the pool removes it
			// from this detector and shifts the remaining indices.
			for (int i = this.soluteDetectors[j].childCount - 1; i >= 0; i--)
			{
				this.m = this.soluteDetectors[j].GetChild(i).GetComponent<STMolecule> ();
				if (this.m != null)
				{
					this.m.useSteering = true;
					this.m.transform.parent = this.pool.transform;
				}
			}
		}

		this.PullNearestParticleEvent -= this.PullNearestParticle;
		this.ReleaseAttractees();
		this.DetectMoleculesEvent -= this.DetectIons;
		this.OnCloseEvent -= this.OnClose;
	}

	protected virtual void PassMolecule(STMolecule m)
	{
		m.useSteering = false;
		m.beingPulled = false;

		if (this.firstAttractee != null)
		{
			this.firstAttractee.sBehavior.SeekOff ();
			// Destroy callbacks are unhooked before the attractee references are cleared.
			this.firstAttractee.OnDestroyEvent -= this.FirstAttracteeDestroyed;
		}
		if (this.secondAttractee != null)
		{
			this.secondAttractee.sBehavior.SeekOff ();
			this.secondAttractee.OnDestroyEvent -= this.SecondAttracteeDestroyed;
		}

		this.firstAttractee = null;
		this.secondAttractee = null;
		
		m.sBehavior.SeekOff ();
	}

	protected void PullOutside()
	{
		this.firstDetectingGameObject = this.soluteDetectors[0].gameObject;
		this.firstRegionDetectingFrom = this.membrane.outsideRegion;
		this.PullNearestParticleEvent += this.PullNearestParticle;
	}

	protected void PullInside()
	{
		// PullInside reads soluteDetectors[1], so the array needs at least two entries.
		if (this.soluteDetectors[1] != null)
		{
			this.firstDetectingGameObject = this.soluteDetectors[1].gameObject;
			this.firstRegionDetectingFrom = this.membrane.insideRegion;
			this.PullNearestParticleEvent += this.PullNearestParticle;
		}
	}

	protected void PullInsideOnly()
	{
		if (this.soluteDetectors[0] != null)
		{
			this.firstDetectingGameObject = this.soluteDetectors [0].gameObject;
			this.firstRegionDetectingFrom = this.membrane.insideRegion;
			this.PullNearestParticleEvent += this.PullNearestParticle;
		}
	}

	protected override void Transport (STMolecule m)
	{
		base.Transport (m);
	}
}
