/*
 * Base for objects placed in a membrane slot. AddToMembrane must be called before membrane or
 * membraneIndex hold anything. It records the owning membrane and slot index, and Awake notes the
 * spawn time and any colour controller.
 */
using UnityEngine;

public class MembraneObject : MonoBehaviour
{
	public bool membraneSetUp;
	
	protected Membrane membrane;
	// this is the index of the transporter on the membrane in the Membrane.magnetPosition array
	protected int membraneIndex;

	protected float awakeTime;

	public TransporterColorController colorController;

	protected virtual void Awake()
	{
		// Time since level load when this object woke, for subclasses to measure age.
		awakeTime = Time.timeSinceLevelLoad;

		if(GetComponent<TransporterColorController>() != null)
		{
			colorController = GetComponent<TransporterColorController>();
		}
	}

	protected virtual void Start()
	{
		
	}
	protected virtual void Update()
	{
	}

	public virtual void AddToMembrane(Membrane m, int mIndex)
	{
		membrane = m;
		membraneIndex = mIndex;

		membraneSetUp = true;
	}

	protected virtual void FlipOneWayTransporter()
	{
		transform.Rotate(0,0,180);
	}
	
	public int GetMembraneIndex()
	{
		return membraneIndex;
	}

	public void playSound(int soundID)
	{
		// The int is cast straight to a HUDFX value, so it must be a valid member number.
		MusicManager.playHUDFX((MusicManager.HUDFX)soundID);
	}
}
