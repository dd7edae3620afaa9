/*
 * Models a sodium channel that moves firstSolute across the membrane in whichever direction its
 * concentration gradient points. OpenClose keeps the channel open while the gradient for
 * firstSolute is non-zero. While it is open, DetectIons picks one molecule at either of two
 * detectors and moves animationMover there, which sets the animation direction. EndPass then
 * releases the carried molecules and queues one gradient check through CheckConcentrationEvent.
 * That check, run from Update, chooses whether to pull from outside or inside.
 */
#region USING_DIRECTIVES

using UnityEngine;

#endregion

public class STNaChannel : STChannel
{

	/// <summary>
	/// A child transform that carries passing molecules during the animation; it is moved onto
	/// whichever detector fired.
	/// </summary>
	Transform animationMover;

	public delegate void CheckConcentrationDelegate();
	public event CheckConcentrationDelegate CheckConcentrationEvent;

	#region MONOBEHAVIORS
	protected override void Awake ()	
	{
		base.Awake ();
		animationScript = GetComponent<transportControlScript>();
		EndTransportEvent += EndPass; 
	}

	protected override void Start ()
	{
		base.Start ();


		animationMover = transform.FindChild ("firstSoluteDetector0");
		animationMover.localPosition = Vector3.zero;
		soluteDetectors = new Transform[2];
		soluteDetectors [0] = transform.FindChild ("FauxDetector0");
		soluteDetectors [1] = transform.FindChild ("FauxDetector1");
	}
	
	protected override void Update ()
	{


		if (!SimulationManager.singleton.paused && !SimulationManager.singleton.softPause) {
			base.Update ();
			// The null check is needed because the event has no subscribers except between EndPass
			// and the next DetectConcentration.
			if (open && CheckConcentrationEvent != null) {
				CheckConcentrationEvent ();
			}
		}
	}

	#endregion
	#region TRANSPORTER_FUNCTIONS
	#region ION_STUFF
	public override void DetectIons ()
	{
		base.DetectIons ();
		for (int i = 0; i < soluteDetectors.Length; i++) {
			hits = ColliderRegionManager.singelton.OverlapSphere (soluteDetectors [i].GetComponent<SteeringColliderGizmo> ().collider, .25f);
			for (int h = 0; h < hits.Count; h++) {
				m = hits [h].owner as STMolecule;				
				if (m != null && m.type == firstSolute && !ignoreMolecules.Exists(iM=>iM.molecule==m) && m.transform.parent != soluteDetectors [i]) {
					// Detector 0 sets up a right-hand animation and detector 1 a left-hand one.
					// PassMolecule later reads these flags to choose which animation plays.
					animationMover.localPosition = soluteDetectors[i].localPosition;
					if(i == 0)
					{
						animationScript.setupRight = true;
					}

					else if(i == 1)
					{
						animationScript.setupLeft = true;
					}

					PassMolecule (m);
					DetectMoleculesEvent -= DetectIons;
					CheckAttractees ();
					return;
				}
			}
		}

		CheckAttractees ();
	}

	void CheckAttractees ()
	{
	}

	protected override void EndPass (STTransporter transporter)
	{
		for (int c = 0; c < animationMover.transform.childCount; c++) {
			m = animationMover.transform.GetChild (c).GetComponent<STMolecule> ();
			if (m != null) {					
				m.transform.parent = pool.transform;
				m.useSteering = true;
				Transport (m);
			}
		}

		animationScript.setupLeft = true;
		// Queues a single gradient re-check for the next unpaused frame while the channel is open.
		CheckConcentrationEvent += DetectConcentration;
		base.EndPass ();
	}

	void DetectConcentration ()
	{
		PullNearestParticleEvent -= PullNearestParticle;

		// A negative gradient pulls from outside, and zero or positive pulls from inside.
		// PullNearestParticle is unsubscribed first so the new pull mode starts clean.
		if (SimulationManager.GetConcentrationGradientsEnum(membrane, false)[firstSolute] < 0) {
			PullOutside ();
		} else {
			PullInside ();
		}
		CheckConcentrationEvent -= DetectConcentration;
	}

	protected override void OpenClose ()
	{
		// The gradient is looked up again in each branch. A zero gradient closes an open channel,
		// and any non-zero value opens a closed one.
		if (SimulationManager.GetConcentrationGradientsEnum (membrane, false)[firstSolute] == 0 && open) {
			open = false;
			OnCloseEvent += OnClose;
		} else if (SimulationManager.GetConcentrationGradientsEnum (membrane, false)[firstSolute] != 0 && !open) {				
			open = true;
			OnOpenEvent += OnOpen;
		}
	}




	#region CHANNEL_FUNCTIONS
	protected override void OnOpen ()
	{
		Debug.Log("I'm opening my Na Channel");
		base.OnOpen ();
		if (SimulationManager.GetConcentrationGradientsEnum (membrane, false)[firstSolute] < 0) {
			PullOutside ();
		} else {
			PullInside ();
		}
		DetectMoleculesEvent += DetectIons;
	}

	protected override void OnClose () 
	{
		Debug.Log("I'm closing my NaVG Channel");
		base.OnClose ();
	}

	protected override void PassMolecule (STMolecule temp)
	{
		base.PassMolecule (temp);


		temp.transform.position = animationMover.position;
		temp.transform.parent = animationMover;
		// If setupRight is set, it wins over setupLeft.
		if(animationScript.setupRight)
		{
			animationScript.playRight = true;
		}
		else if(animationScript.setupLeft)
		{
			animationScript.playLeft = true;
		}
	}

	protected override void Transport (STMolecule m)
	{
		base.Transport (m);
		// Adds the molecule that has just crossed to ignoreMolecules with a 0.75 value, so the
		// detectors do not catch it again right after transport.
		ignoreMolecules.Add (new ignoreMolecule (m, Time.timeSinceLevelLoad, .75f));
	}
	#endregion
	#endregion
	#endregion
}
