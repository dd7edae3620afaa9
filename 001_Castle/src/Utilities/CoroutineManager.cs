/*
 * Lazily created, process-wide forwarder that sends every coroutine request to the one agent built
 * by CoroutineAgent_Unity.makeAgent on first get.
 */
using UnityEngine;

namespace Castle.Utilities {
	public class CoroutineManager : CoroutineAgentInterface {

		static CoroutineManager self;

		CoroutineAgentInterface inst;
		
		private CoroutineManager() {
			inst = CoroutineAgent_Unity.makeAgent();
		}
		
		public static CoroutineManager get() {
			if(self == null) {
				self = new CoroutineManager();
			}
			return self;
		}
		
		public void startCoroutine(CoroutineYieldingProcess process, object param=null) {
			inst.startCoroutine(process, param);
		}
		
		
	}
}
