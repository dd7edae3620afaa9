// Stands in for the Unity engine: only the members the project calls.
namespace UnityEngine
{
	public class Object
	{
		public string name;
	}
}
