/*
 * Copies position, rotation and local scale from a source transform each frame while enabled.
 * copyAfterDelay either copies at once or stays disabled until a coroutine re-enables it after the
 * delay.
 */
using UnityEngine;
using System.Collections;

public class TransformCopier : MonoBehaviour 
{
	protected Transform From;
	
	public void copyAfterDelay(Transform copyFrom, float delaySec = 0.0f) {
		
		From = copyFrom;
		
		if (delaySec > 0) {
			
			this.enabled = false;
			
			StartCoroutine(startAfterDelay(delaySec));
		}
		else {
			
			this.enabled = true;
			
			// Calling Update directly copies in this same frame, instead of on the next one.
			Update();
		}
	}
	
	IEnumerator startAfterDelay(float waitTime) {
		
		yield return new WaitForSeconds(waitTime);
		
		this.enabled = true;
		
		Update();
	}
	
	private void Update() {
		
		if (From != null) {
			transform.position = From.position;
			transform.rotation = From.rotation;
			transform.localScale = From.localScale;
		}
	}
}
