using UnityEngine;
using UnityEngine.SceneManagement;

namespace Start
{
	/// <summary>
	/// The membrane simulation's scene, as the Unity scene would hold it: the SimulationManager
	/// object with the factories and their prefabs, the cameras and the HUD lines, under one top
	/// object. The prefabs are plain GameObjects with the children and components the code looks
	/// up by name; the scene builders (LoadSTScene...) make the membranes and ions from them.
	/// </summary>
	public static class MembraneScenes
	{
		public const string SceneName = "MembraneSim";

		public static void Register()
		{
			SceneManager.RegisterScene(SceneName, Build);
		}

		static void Build()
		{
			// Built switched off, so every Awake runs once the scene is whole, as a loaded scene's do.
			GameObject top = new GameObject(SceneName);
			top.SetActive(false);

			GameObject cameraObject = child(top, "Main Camera");
			cameraObject.tag = "MainCamera";
			cameraObject.transform.position = new Vector3(0f, 0f, -10f);
			cameraObject.AddComponent<Camera>();
			cameraObject.AddComponent<CameraController>();
			Animator cameraAnimator = cameraObject.AddComponent<Animator>();
			cameraObject.AddComponent<AnimatorEventRelay>();
			CaseEnvironmentController environment = child(top, "Environment").AddComponent<CaseEnvironmentController>();
			environment.controllerEnvironment = CaseEnvironmentController.environment.GUIDE;
			environment.cameraAnimator = cameraAnimator;

			GameObject prefabs = child(top, "Prefabs");
			prefabs.SetActive(false);
			TransporterFactory transporters = child(top, "TransporterFactory").AddComponent<TransporterFactory>();
			transporters.STKVGChannelPrefab = transporter<STKVGChannel>(prefabs, "STKVGChannel", "firstSoluteDetector0", "ExtraCellularToxinDetector0");
			transporters.STCaVGChannelPrefab = transporter<STCaVGChannel>(prefabs, "STCaVGChannel", "firstSoluteDetector0");
			transporters.STNaVGChannelPrefab = transporter<STNaVGChannel>(prefabs, "STNaVGChannel", "firstSoluteDetector0", "IntraCellularToxinDetector0", "ExtraCellularToxinDetector0");
			transporters.STCaPumpPrefab = transporter<STCaATPase>(prefabs, "STCaPump", "calciumBind", "ATPDetector");
			transporters.STNaLigandChannelPrefab = transporter<STNaLigandChannel>(prefabs, "STNaLigandChannel", "firstSoluteDetector0", "LigandDetectors0", "LigandDetectors1", "ExtraCellularToxinDetector0");
			transporters.STClLigandChannelPrefab = transporter<STClLigandChannel>(prefabs, "STClLigandChannel", "firstSoluteDetector0", "LigandDetectors0", "ExtraCellularToxinDetector0");
			transporters.AchEsterasePrefab = transporter<AchEsterase>(prefabs, "AchEsterase", "FauxDetector0");
			transporters.vSNARE = transporter<vSnare>(prefabs, "vSNARE", "syntaxin2");
			detector(transporters.vSNARE.transform.Find("syntaxin2").gameObject, "firstSoluteDetector0");
			transporters.vSNARE.transform.Find("syntaxin2").gameObject.AddComponent<Animator>();
			transporters.tSNARE = transporter<tSnare>(prefabs, "tSNARE", "syntaxin1", "snap25");
			transporters.tSNARE.transform.Find("syntaxin1").gameObject.AddComponent<Animator>();
			transporters.tSNARE.transform.Find("snap25").gameObject.AddComponent<Animator>();
			child(top, "ParticleFactory").AddComponent<ParticleFactory>();

			GameObject hud = child(top, "HudLines");
			hud.AddComponent<MeshFilter>();
			hud.AddComponent<MeshRenderer>();
			child(hud, "MPRoot0");
			child(hud, "MPRoot1");
			hud.AddComponent<HudLines>();

			// SimulationManager puts "Pooled Objects" beside itself, under the top object.
			child(top, "SimulationManager").AddComponent<SimulationManager>();
			top.SetActive(true);
		}

		static GameObject child(GameObject parent, string name)
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(parent.transform, false);
			return go;
		}

		/// <summary>
		/// A transporter prefab: its model (a renderer under "LODed Models"), the animation script
		/// the transporters drive, and the named detector children, each with a steering collider
		/// and one slot child for a bound molecule.
		/// </summary>
		static GameObject transporter<T>(GameObject prefabs, string name, params string[] detectors) where T : MembraneObject
		{
			GameObject go = child(prefabs, name);
			GameObject model = child(child(go, "LODed Models"), "Model");
			model.AddComponent<MeshFilter>();
			model.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { name = name + "_Mat" };
			go.AddComponent<Animator>();
			go.AddComponent<Animation>();
			go.AddComponent<transportControlScript>();
			foreach (string d in detectors)
			{
				detector(go, d);
			}
			go.AddComponent<T>();
			return go;
		}

		static void detector(GameObject parent, string name)
		{
			GameObject d = child(parent, name);
			d.AddComponent<SteeringColliderGizmo>();
			child(d, "Slot0");
		}
	}
}
