// Stands in for the Unity engine: low-level graphics calls; there is no renderer or native plugin, so nothing is drawn.
namespace UnityEngine
{
	public static class GL
	{
		/// <summary>
		/// Would send eventID to a native rendering plugin; there is none here.
		/// </summary>
		public static void IssuePluginEvent(int eventID)
		{
		}
	}
}
