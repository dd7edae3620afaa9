/*
 * Turns calls to its two private methods into C# events, with or without a string argument, and
 * does nothing when no handler is subscribed.
 */
using UnityEngine;

public class AnimatorEventRelay : MonoBehaviour {
	
	public  event relayAnimationEvent OnAnimationEvent;
	public  delegate void relayAnimationEvent();
	public  event relayAnimationStringEvent OnAnimationStringEvent;
	public delegate void relayAnimationStringEvent(string s);
	
	void RelayAnimationEvent () {
		if(OnAnimationEvent != null){
			OnAnimationEvent();	
		}
	}
	void RelayAnimationStringEvent (string s) {
		if(OnAnimationStringEvent != null){
			OnAnimationStringEvent(s);	
		}
	}
}
