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
			cameraAnimator.Play("Base Layer.Cam_Idle");
			cameraObject.AddComponent<AnimatorEventRelay>();
			cameraObject.AddComponent<CameraAnimatorController>();
			CaseEnvironmentController environment = child(top, "Environment").AddComponent<CaseEnvironmentController>();
			environment.controllerEnvironment = CaseEnvironmentController.environment.GUIDE;
			environment.cameraAnimator = cameraAnimator;
			// The case's environment (its data-collection pages' autopilot) on the same camera.
			child(top, "CaseEnvironment").AddComponent<CaseEnvironmentController>().cameraAnimator = cameraAnimator;

			GameObject prefabs = child(top, "Prefabs");
			prefabs.SetActive(false);
			TransporterFactory transporters = child(top, "TransporterFactory").AddComponent<TransporterFactory>();
			transporters.STKVGChannelPrefab = transporter<STKVGChannel>(prefabs, "STKVGChannel", ParticleFactory.ParticleEnum.K, "firstSoluteDetector0", "ExtraCellularToxinDetector0");
			transporters.STCaVGChannelPrefab = transporter<STCaVGChannel>(prefabs, "STCaVGChannel", ParticleFactory.ParticleEnum.Ca, "firstSoluteDetector0");
			transporters.STNaVGChannelPrefab = transporter<STNaVGChannel>(prefabs, "STNaVGChannel", ParticleFactory.ParticleEnum.Na, "firstSoluteDetector0", "IntraCellularToxinDetector0", "ExtraCellularToxinDetector0");
			transporters.STCaPumpPrefab = transporter<STCaATPase>(prefabs, "STCaPump", ParticleFactory.ParticleEnum.Ca, "calciumBind", "ATPDetector");
			// The pump's pass: its clip starts the transport, releases the bound calcium across
			// the membrane half way and ends the transport.
			AnimationClip pass = new AnimationClip() { name = "CaPump", length = 1f };
			pass.AddEvent(new AnimationEvent() { functionName = "TriggerStartTransportEvent", time = 0f });
			pass.AddEvent(new AnimationEvent() { functionName = "TriggerFirstSoluteRelease", time = 0.5f });
			pass.AddEvent(new AnimationEvent() { functionName = "TriggerTransportEvent", time = 0.5f });
			pass.AddEvent(new AnimationEvent() { functionName = "TriggerEndTransportEvent", time = 1f });
			transporters.STCaPumpPrefab.GetComponent<Animation>().AddClip(pass, pass.name);
			transporters.STNaLigandChannelPrefab = transporter<STNaLigandChannel>(prefabs, "STNaLigandChannel", ParticleFactory.ParticleEnum.Na, "firstSoluteDetector0", "LigandDetectors0", "LigandDetectors1", "ExtraCellularToxinDetector0");
			transporters.STClLigandChannelPrefab = transporter<STClLigandChannel>(prefabs, "STClLigandChannel", ParticleFactory.ParticleEnum.Cl, "firstSoluteDetector0", "LigandDetectors0", "ExtraCellularToxinDetector0");
			transporters.AchEsterasePrefab = transporter<AchEsterase>(prefabs, "AchEsterase", ParticleFactory.ParticleEnum.Ach, "FauxDetector0");
			transporters.vSNARE = transporter<vSnare>(prefabs, "vSNARE", ParticleFactory.ParticleEnum.Ca);
			GameObject syntaxin2 = child(transporters.vSNARE, "syntaxin2");
			syntaxin2.AddComponent<Animator>();
			detector(syntaxin2, "firstSoluteDetector0");
			transporters.tSNARE = transporter<tSnare>(prefabs, "tSNARE", ParticleFactory.ParticleEnum.Ca);
			child(transporters.tSNARE, "syntaxin1").AddComponent<Animator>();
			child(transporters.tSNARE, "snap25").AddComponent<Animator>();
			child(top, "ParticleFactory").AddComponent<ParticleFactory>();

			GameObject hud = child(top, "HudLines");
			hud.AddComponent<MeshFilter>();
			hud.AddComponent<MeshRenderer>();
			child(hud, "MPRoot0");
			child(hud, "MPRoot1");
			hud.AddComponent<HudLines>().mat = new Material(Shader.Find("Standard")) { name = "HudLines_Mat" };

			// SimulationManager puts "Pooled Objects" beside itself, under the top object.
			SimulationManager manager = child(top, "SimulationManager").AddComponent<SimulationManager>();
			manager.highlightColor = Color.white;
			manager.dimColor = new Color(0.3f, 0.3f, 0.3f, 1f);
			Tools.joinMembraneScene(top);
			top.SetActive(true);
		}

		/// <summary>
		/// --membrane METHOD: once the scene has woken, shows it (as a sim widget would), calls the
		/// SimulationManager method (LoadSTScene, LoadGabaScene...) and prints the membranes'
		/// charges and the regions' counts every second.
		/// </summary>
		public static void Run(string method)
		{
			new GameObject("MembraneSimRun").AddComponent<MembraneSimRun>().method = method;
		}

		class MembraneSimRun : MonoBehaviour
		{
			public string method;
			float next = -1f;

			void Update()
			{
				if (SimulationManager.singleton == null)
					return;
				if (next < 0f)
				{
					CyleTia.Sim.SimManager.getSimByName(SceneName, null).FirstSimScene.Show = true;
					typeof(SimulationManager).GetMethod(method).Invoke(SimulationManager.singleton, null);
					next = Time.time;
				}
				if (Time.time < next || SimulationManager.spaceContainer == null)
					return;
				next += 1f;
				string line = "membrane sim " + Time.time.ToString("0.0") + "s: charges";
				foreach (Membrane m in SimulationManager.spaceContainer.membranes)
					line += " " + m.charge;
				line += "; regions";
				foreach (Region r in SimulationManager.spaceContainer.regions)
				{
					line += " [";
					foreach (var entry in r.particlesEnum)
						if (entry.Value.Count > 0)
							line += entry.Key + " " + entry.Value.Count + " ";
					line = line.TrimEnd() + "]";
				}
				System.Console.WriteLine(line);
			}
		}

		/// <summary>
		/// Stands in for a channel's animator controller: from Idle, the pass its script asks for
		/// (playLeft or playRight) plays the "Pass" clip, whose events start, make and end the
		/// transport, then goes back to Idle.
		/// </summary>
		class ChannelAnimatorController : MonoBehaviour
		{
			void Update()
			{
				Animator animator = GetComponent<Animator>();
				Animation clips = GetComponent<Animation>();
				transportControlScript script = GetComponent<transportControlScript>();
				if (clips.IsPlaying("Pass"))
					return;
				if (animator.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Pass"))
					animator.Play("Base Layer.Idle");
				else if (script.playLeft || script.playRight)
				{
					animator.Play("Base Layer.Pass");
					clips.Play("Pass");
				}
			}
		}

		/// <summary>
		/// Stands in for the camera's animator controller on the case's autopilot: a StartLocN bool
		/// (from Cam_Idle) or SwitchToLocN (from another location) flies the camera to location N
		/// (GoToLocationN, moving it to the site), whose clip's event at its end relays the site's name.
		/// </summary>
		class CameraAnimatorController : MonoBehaviour
		{
			static readonly string[] sites = { "Synaptic", "PostSyn", "Tissue" };
			static readonly Vector3[] positions = { new Vector3(-4f, 1f, -6f), new Vector3(4f, 1f, -6f), new Vector3(0f, -3f, -14f) };
			int relayed = -1;
			Vector3 from;

			void Update()
			{
				Animator animator = GetComponent<Animator>();
				AnimatorStateInfo state = animator.GetCurrentAnimatorStateInfo(0);
				string trigger = state.IsName("Base Layer.Cam_Idle") ? "StartLoc" : "SwitchToLoc";
				for (int i = 0; i < sites.Length; i++)
				{
					string location = "Base Layer.GoToLocation" + (i + 1);
					if (!state.IsName(location) && animator.GetBool(trigger + (i + 1)))
					{
						animator.Play(location);
						relayed = -1;
						from = transform.position;
					}
					else if (state.IsName(location))
					{
						// The clip's flight, from where the camera was to the site.
						transform.position = Vector3.Lerp(from, positions[i], state.normalizedTime);
						if (state.normalizedTime >= 1f && relayed != i)
						{
							relayed = i;
							SendMessage("RelayAnimationStringEvent", sites[i]);
						}
					}
				}
			}
		}

		static GameObject child(GameObject parent, string name)
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(parent.transform, false);
			return go;
		}

		/// <summary>
		/// A transporter prefab: the ion it takes (set on the prefab in the scene), its model (a child with a renderer, which the colour controller
		/// tints), the animation script the transporters drive, and the named detector children,
		/// each with a steering collider and one slot child for a bound molecule.
		/// </summary>
		static GameObject transporter<T>(GameObject prefabs, string name, ParticleFactory.ParticleEnum solute, params string[] detectors) where T : MoleculeInterationObject
		{
			GameObject go = child(prefabs, name);
			GameObject model = child(go, "Model");
			model.AddComponent<MeshFilter>();
			model.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { name = name + "_Mat" };
			go.AddComponent<Animator>().Play("Base Layer.Idle");
			go.AddComponent<Animation>();
			go.AddComponent<transportControlScript>();
			go.AddComponent<TransporterColorController>();
			foreach (string d in detectors)
			{
				detector(go, d);
			}
			go.AddComponent<T>().firstSolute = solute;
			if (typeof(STChannel).IsAssignableFrom(typeof(T)))
			{
				AnimationClip pass = new AnimationClip() { name = "Pass", length = 1f };
				pass.AddEvent(new AnimationEvent() { functionName = "TriggerStartTransportEvent", time = 0f });
				pass.AddEvent(new AnimationEvent() { functionName = "TriggerTransportEvent", time = 0.5f });
				pass.AddEvent(new AnimationEvent() { functionName = "TriggerEndTransportEvent", time = 1f });
				go.GetComponent<Animation>().AddClip(pass, pass.name);
				go.AddComponent<ChannelAnimatorController>();
			}
			return go;
		}

		/// <summary>
		/// A detector half a unit along the transporter's -x, the side it takes its ions from once
		/// placed on a membrane (the esterase's, along +x).
		/// </summary>
		static void detector(GameObject parent, string name)
		{
			GameObject d = child(parent, name);
			d.transform.localPosition = new Vector3(parent.name == "AchEsterase" ? 0.5f : -0.5f, 0f, 0f);
			d.AddComponent<SteeringColliderGizmo>();
			child(d, "Slot0");
		}
	}
}
