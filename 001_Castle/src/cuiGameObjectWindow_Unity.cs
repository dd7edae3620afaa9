using UnityEngine;

namespace Castle
{
	/// <summary>
	/// The UNITY_GUI GameObject window: the object is held, placed and scaled by the base, but
	/// immediate-mode GUI has nothing to draw it with, so drawing is left to the scene's cameras.
	/// </summary>
	public class cuiGameObjectWindow_Unity : cuiGameObjectWindow
	{
		protected cuiGameObjectWindow_Unity(cuiWindow parent, GameObject gameObject, string name)
			: base(parent, gameObject, name)
		{
		}

		public static cuiGameObjectWindow_Unity makeGameObjectWindow_Unity(cuiWindow parent, string prefabResource, string name)
		{
			cuiGameObjectWindow_Unity win = makeGameObjectWindow_Unity(parent, (GameObject)null, name);
			win.PrefabPath = prefabResource;
			return win;
		}

		public static cuiGameObjectWindow_Unity makeGameObjectWindow_Unity(cuiWindow parent, GameObject gameObject, string name)
		{
			return new cuiGameObjectWindow_Unity(parent, gameObject, name);
		}

		protected override void drawThis()
		{
		}
	}
}
