/*
 * Start, stop and query a timer whose firings go through onFire.
 */
using Castle.Generics;	

namespace Castle.Utilities
{
	public interface MainThreadTimer
	{
		void start( float intervalMilliSec );
		void start();
		void stop();
		bool isRunning();

		Castle.Generics.ObservableEvent onFire { get; set; }
	}
}
