using UnityEngine;
using UnityEngine.SceneManagement;

namespace Start
{
	/// <summary>
	/// The sim scenes the program's Sim modules name, as the player would hold them: each builds
	/// only what the sim classes look up there (the top object with its Animation clips, the
	/// camera, the locator cameras and the objects with renderers that the states name).
	/// </summary>
	public static class SimScenes
	{
		public static void register()
		{
			SceneManager.RegisterScene("CellScene", buildCell);
		}

		/// <summary>
		/// "CellScene" (Sim module CellSim): top object CellSimTop with the clips Overview and
		/// Divide, the renderers Membrane, Nucleus and Mitochondrion in a row, the camera
		/// SimCamera and the locators Locator_Overview and Locator_Nucleus.
		/// </summary>
		static void buildCell()
		{
			GameObject top = new GameObject("CellSimTop");
			Animation animation = top.AddComponent<Animation>();
			addClip(animation, "Overview", 1f);
			addClip(animation, "Divide", 1f);
			addRenderer(top, "Membrane", new Vector3(-3f, 0f, 0f));
			addRenderer(top, "Nucleus", Vector3.zero);
			addRenderer(top, "Mitochondrion", new Vector3(3f, 0f, 0f));
			addCamera(top, "SimCamera", new Vector3(0f, 0f, -10f)).tag = "MainCamera";
			addCamera(top, "Locator_Overview", new Vector3(0f, 0f, -10f));
			addCamera(top, "Locator_Nucleus", new Vector3(0f, 0f, -5f)).GetComponent<Camera>().fieldOfView = 40f;
		}

		static void addClip(Animation animation, string name, float seconds)
		{
			AnimationClip clip = new AnimationClip();
			clip.name = name;
			clip.length = seconds;
			animation.AddClip(clip, name);
		}

		static GameObject addChild(GameObject parent, string name, Vector3 position)
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent.transform;
			go.transform.position = position;
			return go;
		}

		static void addRenderer(GameObject parent, string name, Vector3 position)
		{
			addChild(parent, name, position).AddComponent<MeshRenderer>();
		}

		static GameObject addCamera(GameObject parent, string name, Vector3 position)
		{
			GameObject go = addChild(parent, name, position);
			go.AddComponent<Camera>();
			return go;
		}
	}
}
