/*
 * Relays two animation moments to listeners. TriggerLabel raises OnTriggerLabelEvent and
 * AnimationEnd raises OnAnimationEndEvent, and each does nothing when no handler is attached.
 */
using UnityEngine;

public class TreatmentAnimation : MonoBehaviour {
    public delegate void OnAnimationEndDelegate();
    public event OnAnimationEndDelegate OnAnimationEndEvent;
    
    public event OnAnimationEndDelegate OnTriggerLabelEvent;
	// Use this for initialization
	void Start () {
	
	}
    public void TriggerLabel()
    {
        if(OnTriggerLabelEvent!=null)
            OnTriggerLabelEvent();
    }
    public void AnimationEnd()
    {
        if(OnAnimationEndEvent!=null)
            OnAnimationEndEvent();
    }
}
