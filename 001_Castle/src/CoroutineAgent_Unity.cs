/*
 * Gives non-component code a MonoBehaviour to run coroutines on. makeAgent picks a host GameObject
 * from the window manager's object, then a scene object with the constant name, then the pool,
 * then a new object, and attaches an agent.
 */
using UnityEngine;

using Castle.Utilities;

public class CoroutineAgent_Unity : MonoBehaviour, CoroutineAgentInterface {
	
	const string COROUTINE_OBJECT_NAME = "Castle.CoroutineObj";
	
	public void startCoroutine(CoroutineYieldingProcess process, object param = null) {
		// Unity's overloaded != treats a destroyed component as null, so calls on a destroyed
		// agent are skipped silently.
		if(this != null)
			StartCoroutine(process(this, param));
	}
	
	public static CoroutineAgentInterface makeAgent() {
		GameObject tmp = null;
		
		if(cuiWindowManager_Unity.get() != null) {
			tmp = cuiWindowManager_Unity.get().gameObject;
		}
		
		
		if(tmp == null) {
			tmp = GameObject.Find(COROUTINE_OBJECT_NAME);
		}
		
		if(tmp == null) {
			tmp = cauGameObjectPool.Withdraw(COROUTINE_OBJECT_NAME);
		}
		
		if(tmp == null) {
			tmp = new GameObject(COROUTINE_OBJECT_NAME);
		}
		
		// Each call adds another agent component, even if the host already has one.
		CoroutineAgent_Unity c = (CoroutineAgent_Unity)tmp.AddComponent(typeof(CoroutineAgent_Unity));
		
		return c;
	}
	
}
