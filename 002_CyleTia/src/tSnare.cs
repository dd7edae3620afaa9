/*
 * Drives two child Animators, syntaxin1 and snap25, together. Start finds them by child name, so
 * both children must exist. AddToMembrane flips the object unless isBsnare is set, then offsets
 * it. PlayAnim and PlayAnimReverse map each animType to a matching pair of states.
 */
using UnityEngine;

public class tSnare : Snare
{
    public enum animType { idle, fuse, couple }

    private Animator anim1;
    private Animator anim2;

    protected override void Start()
    {
        base.Start();
        anim1 = this.transform.FindChild("syntaxin1").GetComponent<Animator>();
        anim2 = this.transform.FindChild("snap25").GetComponent<Animator>();
    }

    protected override void Update()
    {
        base.Update();
    }

	public override void AddToMembrane (Membrane m, int mIndex)
	{
		base.AddToMembrane (m, mIndex);
		if(isBsnare)
		{
			this.transform.Rotate(0, 0, 0);
		}
		else
		{
			this.transform.Rotate(0, 0, 180);
		}
		// Translate works in local space, so the offset follows the rotation just applied.
		this.transform.Translate(0, 0.5f, -0.5f);
	}

    public void PlayAnim(animType animName)
    {
        anim1.speed = 1;
        anim2.speed = 1;

        if (animName == animType.couple)
        {
            anim1.Play("Syntaxin1_Couple");
            anim2.Play("Snap25_Couple");
        }
        else if (animName == animType.fuse)
        {
            anim1.Play("Syntaxin1_Fuse");
            anim2.Play("Snap25_Fuse");
        }
        else 
        {
            anim1.Play("Syntaxin1_Idle");
            anim2.Play("Snap25_Idle");
        }

    }

    public void PlayAnimReverse(animType animName)
    {
        // A speed of -1 combined with normalized time 1 plays each state backwards from its end.
        anim1.speed = -1;
        anim2.speed = -1;

        if (animName == animType.couple)
        {
            anim1.Play("Syntaxin1_Couple", 0, 1);
            anim2.Play("Snap25_Couple", 0, 1);
        }
        else if (animName == animType.fuse)
        {
            anim1.Play("Syntaxin1_Fuse", 0, 1);
            anim2.Play("Snap25_Fuse", 0, 1);
        }
        else
        {
            anim1.Play("Syntaxin1_Idle");
            anim2.Play("Snap25_Idle", 0, 1);
        }

    }

}
