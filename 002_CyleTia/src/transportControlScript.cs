using UnityEngine;

/// <summary>
/// Drives a transporter's Animator from flags the transporter sets: each frame the flags go to
/// the Animator's bool parameters of the same names, and the current state is read back.
/// The one-shot play flags are cleared once the Animator has left the idle state.
/// </summary>
public class transportControlScript : MonoBehaviour
{
	public static int idleState = Animator.StringToHash("Base Layer.Idle");

	public bool openChannel;
	public bool closeChannel;
	public bool closeGate;
	public bool playLeft;
	public bool playRight;
	public bool setupLeft;
	public bool setupRight;
	public bool setupTransport;
	public bool hasGate;

	public AnimatorStateInfo currentBaseState;

	private Animator anim;

	void Start()
	{
		anim = GetComponent<Animator>();
	}

	void Update()
	{
		if (anim == null)
		{
			return;
		}
		anim.SetBool("openChannel", openChannel);
		anim.SetBool("closeChannel", closeChannel);
		anim.SetBool("closeGate", closeGate);
		anim.SetBool("playLeft", playLeft);
		anim.SetBool("playRight", playRight);
		anim.SetBool("setupLeft", setupLeft);
		anim.SetBool("setupRight", setupRight);
		anim.SetBool("setupTransport", setupTransport);
		anim.SetBool("hasGate", hasGate);
		currentBaseState = anim.GetCurrentAnimatorStateInfo(0);
		if (currentBaseState.nameHash != idleState)
		{
			playLeft = false;
			playRight = false;
		}
	}

	/// <summary>Clears every flag and returns the Animator to its idle state.</summary>
	public void Reset()
	{
		openChannel = false;
		closeChannel = false;
		closeGate = false;
		playLeft = false;
		playRight = false;
		setupLeft = false;
		setupRight = false;
		setupTransport = false;
		if (anim != null)
		{
			anim.Play(idleState, 0, 0f);
		}
	}
}
