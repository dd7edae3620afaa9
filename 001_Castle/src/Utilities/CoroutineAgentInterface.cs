/*
 * Agents start yielding processes whose delegate takes an agent sender and an optional parameter.
 */
using System.Collections;

namespace Castle.Utilities
{
	public delegate IEnumerator CoroutineYieldingProcess( CoroutineAgentInterface sender, object param = null );
	public interface CoroutineAgentInterface
	{
		void startCoroutine( CoroutineYieldingProcess process, object param = null);
	}
}
