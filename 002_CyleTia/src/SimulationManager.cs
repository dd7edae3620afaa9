/*
 * Runs a Unity membrane-and-particle simulation scene. It builds fixed layouts of membranes,
 * vesicles, transporters and particle regions, drives the global time scale for slow-motion zooms
 * and pauses, and fades shared materials so chosen objects stay lit while the rest dim. Each Load
 * method first tears down any existing scene through DestroyScene, then builds a SpaceContainer,
 * places membrane objects by slot index and starts staggered Spawn coroutines, whose completion is
 * counted in coroutineCount. Update copies currentTimeScale into Unity's Time every frame, so the
 * pause, zoom and reset coroutines only ever change that field. Much of the state is static and
 * reached through the singleton set in Awake, and other components learn about transport,
 * container and spawn changes through the events relayed here.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public class SimulationManager : MonoBehaviour {

	/// <summary>
	/// Set in Awake by setupSimulationManager; if several instances wake, the last one wins.
	/// </summary>
	public static SimulationManager singleton;
	/// <summary>
	/// Checked by ResetTimeScale; this class never assigns it.
	/// </summary>
	public static bool timerRunning = false;
	/// <summary>
	/// Holds the halo state ShowCharges last applied, so repeating a call with the same value does
	/// nothing.
	/// </summary>
	public static bool showCharges = true;
	/// <summary>
	/// Only SolutionCell and Dynamic yield a membrane potential in GetMembranePotential, and
	/// ShowCharges reads the middle container only for CellSolutionCell, SolutionCellSolution and
	/// Sphere.
	/// </summary>
	public enum Backgrounds { SolutionCell, CellSolutionCell, SolutionCellSolution, Sphere, Dynamic, MembraneOnly };

	private const float colliderPadding = 0.5f;
	
	/// <summary>
	/// Number of spawn coroutines still running. Spawn adds one per call and CoSpawn removes one
	/// when it ends, firing AfterAllSpawnedEvent when the count reaches zero. DestroyScene sets it
	/// back to zero after stopping all coroutines, so counts from stopped spawns do not carry over.
	/// </summary>
	public int coroutineCount = 0;
	public delegate void AfterAllSpawned();
	/// <summary>
	/// Raised from CoSpawn when the last outstanding spawn coroutine ends.
	/// </summary>
	public event AfterAllSpawned AfterAllSpawnedEvent;

	public delegate void SpawnEnumDelegate(ParticleFactory.ParticleEnum type);
	/// <summary>
	/// Raised at the end of each CoSpawn with the particle type it produced, after the all-spawned
	/// check.
	/// </summary>
	public event SpawnEnumDelegate AfterSpawnEventEnum;

	public delegate void SpawnDelegate(string type);
	public event SpawnDelegate AfterSpawnEvent;

	public delegate void ZoomDelegate();
	/// <summary>
	/// Raised by slowZoom once the new time scale has been set.
	/// </summary>
	public event ZoomDelegate AfterZoomEvent;

	public delegate void HighlightDelegate();
	public event HighlightDelegate HighlightResetEvent;

	public delegate void CountdownDelegate();
	/// <summary>
	/// Holds at most one handler, because Countdown assigns it rather than adding to it, and the
	/// handler is cleared after it fires.
	/// </summary>
	public event CountdownDelegate CountdownEvent;

	public delegate void timeHandler(int time);
	/// <summary>
	/// Static, so handlers stay subscribed across scene resets; oneSecond raises it with the
	/// running count of elapsed seconds.
	/// </summary>
	public static event timeHandler onTime;

	/// <summary>
	/// Parent of every spawned particle; DestroyScene clears particles by destroying its children.
	/// It is created in setupSimulationManager as a sibling of this object.
	/// </summary>
	public static Transform poolParent;

	/// <summary>
	/// Root object of the current scene; a non-null value tells each Load method that a scene
	/// exists and must be destroyed first.
	/// </summary>
	public GameObject Background;
	/// <summary>
	/// Selects how GetMembranePotential and ShowCharges read the containers, and which source
	/// getColliderPositions takes its corners from.
	/// </summary>
	public static Backgrounds currentBackground;
	public GameObject DynamicParent;
	
	public static Membrane leftMembrane;
	public static Membrane rightMembrane;
	public static Vector3 leftSpawner = new Vector3(-8f, 0f, 0f);
	public static Vector3 middleSpawner = new Vector3(0f, 0f, 0f);
	public static Vector3 rightSpawner = new Vector3(8f, 0f, 0f);
	/// <summary>
	/// The membrane-potential and concentration methods treat the left container as outside and the
	/// right one as inside.
	/// </summary>
	public static ParticleContainer leftParticleContainer;
	public static ParticleContainer middleParticleContainer;
	public static ParticleContainer rightParticleContainer;
	public static SpaceContainer spaceContainer;
	public static Membrane currentlySelectedMembrane = null;
	
	/// <summary>
	/// Set by Pause. While it is true, LateUpdate skips collision detection, and oneSecond stops at
	/// its next tick unless pausedWithNoSave is also set.
	/// </summary>
	public bool paused = false;
	/// <summary>
	/// Set by PauseWithNoSave. Unlike paused, it keeps the oneSecond loop alive and does not stop
	/// LateUpdate's collision detection.
	/// </summary>
	public bool pausedWithNoSave = false;
	public bool resuming = false;
	/// <summary>
	/// Unity time settings captured when pausing; UnPause restores them unless a resetTime run was
	/// under way.
	/// </summary>
	private float timescaleBeforePause;
	private float fixedDeltaTimeBeforePause;
	/// <summary>
	/// Recomputed from currentTimeScale in every Update and then written to Time.fixedDeltaTime, so
	/// direct writes elsewhere last only until the next frame.
	/// </summary>
	public float currentFixedDeltaTime;

	/// <summary>
	/// The single source for Time.timeScale: Update copies it every frame, so the zoom, pause and
	/// reset coroutines change only this field.
	/// </summary>
	public float currentTimeScale = 1f;
	/// <summary>
	/// Unity's fixed step as it was in Awake, before any scaling; scaled fixed steps are derived
	/// from it.
	/// </summary>
	public static float defaultFixedDeltaTime;
	/// <summary>
	/// Objects currently highlighted. A later onlyMe call uses it to fade earlier highlights back
	/// to dim, and the reset methods use it to put objects back on their master materials.
	/// </summary>
	private List<GameObject> highlightedObjs = new List<GameObject>();
	public Color highlightColor;
	public Color dimColor;
	/// <summary>
	/// Original shared materials keyed by name. They are faded to dimColor while something is
	/// highlighted and back to highlightColor on reset, so highlightColor is also their resting
	/// colour.
	/// </summary>
	private Dictionary<string, Material> masterDimDict = new Dictionary<string, Material>();
	/// <summary>
	/// One lit copy per material name. It is faded to highlightColor once and then assigned to
	/// highlighted objects, so they stay lit while the originals dim.
	/// </summary>
	private Dictionary<string, Material> masterHighlightDict = new Dictionary<string, Material>();
	/// <summary>
	/// Materials that are dimmed and restored together with the masters even when no highlighted
	/// object uses them.
	/// </summary>
	public List<Material> simMaterials = new List<Material>();
	public Vector2 leftMembranePos;
	public Vector2 rightMembranePos;
	public Vector2 topRightPos;
	public Vector2 topLeftPos;
	public Vector2 botRightPos;
	public Vector2 botLeftPos;
	private Simulation previousState;
	/// <summary>
	/// Set by StartSimulation and cleared by StopSimulation; Update resizes the borders only while
	/// it is set.
	/// </summary>
	private bool simulationRunning = false;
	/// <summary>
	/// One-shot request: once the simulation runs, Update clears it and rebuilds the screen border
	/// colliders at size 1.
	/// </summary>
	public bool resizeBorders = false;

	public List<GameObject> mitochondriaList;

	/// <summary>
	/// One-shot request read in Update, which calls ResetTimeScale; ResetTimeScale clears the flag.
	/// </summary>
	public bool resetTimeScaleBool = false;

	private static OxygenMembrane _oxygenMembrane;
	/// <summary>
	/// Lazily looks up the OxygenMembrane through Find.ComponentIfNull with the name "Oxygen
	/// Membrane" and caches it; the lookup repeats on each access while the cached reference is
	/// still null.
	/// </summary>
	public static OxygenMembrane oxygenMembrane {
		get {
			if(_oxygenMembrane == null) {
				Find.ComponentIfNull<OxygenMembrane>(ref _oxygenMembrane, "Oxygen Membrane");
			}
			return _oxygenMembrane;
		}
	}

	public delegate void PauseDelegate();
	public event PauseDelegate PauseEvent;
	public event PauseDelegate UnpauseEvent;

	/// <summary>
	/// Setup runs in Awake so that the singleton, the pool parent and the default fixed step exist
	/// before other components' Start methods use them.
	/// </summary>
	void Awake() {
		setupSimulationManager();
	}

	/// <summary>
	/// Tears down the current scene. StopAllCoroutines ends pending spawns, the once-per-second
	/// timer and any time-scale or colour fades. Destroy takes effect at the end of the frame, so
	/// poolParent.childCount does not change while the loop walks it. Every scene-loaded flag is
	/// cleared.
	/// </summary>
	public void DestroyScene () {
		Debug.Log("SimulationManager.DestroyScene() begin");
		StopAllCoroutines();
		coroutineCount = 0;
		Destroy(Background);
		Background = null;
		for(int i = 0; i < poolParent.childCount; i++) {
			Destroy(poolParent.GetChild(i).gameObject);
		}
		stSceneLoaded = false;
		gabaSceneLoaded = false;
		stSceneLoaded_PostFusion = false;
		stSceneLoaded_StimNeuron = false;
		// Forces a collection and then releases assets that nothing references now that the scene
		// objects are marked for destruction.
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
		Debug.Log("SimulationManager.DestroyScene() end");
	}

	/// <summary>
	/// Each loaded flag is set only at the end of its own Load method and is cleared together with
	/// the others by DestroyScene.
	/// </summary>
	private bool stSceneLoaded = false;
	public bool STSceneLoaded { get { return stSceneLoaded; } }

	private bool stSceneLoaded_StimNeuron = false;
	public bool STSceneLoaded_StimNeuron { get { return stSceneLoaded_StimNeuron; } }

	private bool stSceneLoaded_PostFusion = false;
	public bool STSceneLoaded_PostFusion { get { return stSceneLoaded_PostFusion; } }

	/// <summary>
	/// The Reset methods destroy the scene themselves; the Load methods would also do so whenever
	/// Background is set.
	/// </summary>
	public void ResetSTScene() {
		DestroyScene ();
		LoadSTScene ();
	}

	public void ResetSTScene_PostFusion() {
		DestroyScene ();
		LoadSTScene_PostFusion ();
	}

	public void ResetSTScene_NeuronStim() {
		DestroyScene ();
		LoadSTScene_NeuronStim ();
	}
	
	private bool gabaSceneLoaded = false;
	public bool GabaSceneLoaded { get { return gabaSceneLoaded; } }
	
	public void ResetGabaScene() {
		DestroyScene ();
		LoadGabaScene ();
	}
	
	/// <summary>
	/// Builds the GABA layout: two polyline membranes across the box and two small membranes that
	/// later code treats as vesicles, then voltage-gated, ligand-gated and pump transporters in
	/// fixed slots, SNARE pairs linking the vesicles to membranes[0], and staggered particle
	/// batches per region.
	/// </summary>
	public void LoadGabaScene () {
		
		// Calling a Load method while a scene exists destroys that scene first, so the Load
		// methods can be called repeatedly.
		if(Background != null) {
			DestroyScene ();
		}
		
		Background = new GameObject("DynamicBackground");
		
		// The world is a 32-unit square centred on the origin: collider regions start at
		// (-16,-16,-16) and the SpaceContainer spans (-16,-16) to (16,16). The polylines start at
		// x = -17 and y = -17, just outside that box. The indices used below assume the membranes
		// list follows this call order, with the two polylines at 0 and 1 and the two vesicles at
		// 2 and 3.
		ColliderRegionManager.makeColliderRegions (32, false, new Vector3(-16f, -16f, -16));
		spaceContainer = new SpaceContainer (Background, new Vector3 (-16f, -16f, 0f), new Vector3 (16f, 16f, 0f));
		spaceContainer.AddMembrane (new Vector2[] { new Vector2 (-17f, 0f), new Vector2 (-2f, 4f), new Vector2 (16f, 16f) }, -1, 0, false);
		spaceContainer.AddMembrane (new Vector2[] { new Vector2 (-14f, -17f), new Vector2 (3f, -3f), new Vector2 (16f, 2f) }, -1, 0, true);
		
		spaceContainer.AddMembrane (new Vector2 (-6f, 13), 2f, 1);
		spaceContainer.AddMembrane (new Vector2 (1f, 14), 2f, 1);
		
		// Regions 0 to 4 are indexed directly, so five regions must exist after the four
		// AddMembrane calls. Spawn points are added before any Spawn call because Spawn without a
		// point reads spawnPoints[0]. Regions 3 and 4 get the vesicle centres as their only
		// points.
		spaceContainer.regions [0].spawnPoints.Add (Vector3.zero);
		spaceContainer.regions [0].spawnPoints.Add (new Vector3(9f, 6f, 0f));
		spaceContainer.regions [0].spawnPoints.Add (new Vector3(-8f, -5f, 0f));
		
		spaceContainer.regions [1].spawnPoints.Add (new Vector3(-10f, 7f, 0f));
		spaceContainer.regions [1].spawnPoints.Add (new Vector3(2f, 10f, 0f));
		spaceContainer.regions [2].spawnPoints.Add (new Vector3(3f, -10f, 0f));
		spaceContainer.regions [2].spawnPoints.Add (new Vector3(10f, -4f, 0f));
		spaceContainer.regions [3].spawnPoints.Add (new Vector3(-6f, 13f));
		spaceContainer.regions [4].spawnPoints.Add (new Vector3(1f, 14f));
		
		//TRANSPORTERS
		PlaceTransporter (TransporterFactory.singleton.STKVGChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [0], 0);
		// Slot numbers on membranes[0] run from 0 to 17 and are passed straight to
		// Membrane.AddTransporter. Slots 6 and 10 get t-SNAREs instead of transporters, and slots
		// 7 and 11 are left empty.
		PlaceTransporter (TransporterFactory.singleton.STNaVGChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [0], 1);
		PlaceTransporter (TransporterFactory.singleton.STKVGChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [0], 2);
		PlaceTransporter (TransporterFactory.singleton.STNaVGChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [0], 3);
		PlaceTransporter (TransporterFactory.singleton.STCaVGChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [0], 4);
		PlaceTransporter (TransporterFactory.singleton.STCaPumpPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [0], 5);
		PlaceMembraneSnare (spaceContainer.membranes [0], 6);
		PlaceTransporter (TransporterFactory.singleton.STCaVGChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [0], 8);
		PlaceTransporter (TransporterFactory.singleton.STCaPumpPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [0], 9);
		PlaceMembraneSnare (spaceContainer.membranes [0], 10);
		PlaceTransporter (TransporterFactory.singleton.STCaVGChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [0], 12);
		PlaceTransporter (TransporterFactory.singleton.STCaPumpPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [0], 13);
		PlaceTransporter (TransporterFactory.singleton.STNaVGChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [0], 14);
		PlaceTransporter (TransporterFactory.singleton.STKVGChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [0], 15);
		PlaceTransporter (TransporterFactory.singleton.STNaVGChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [0], 16);
		PlaceTransporter (TransporterFactory.singleton.STKVGChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [0], 17);
		
		// membranes[1] uses slots 1 to 16 in this layout; slots 0, 5, 7, 10 and 12 stay empty.
		PlaceTransporter (TransporterFactory.singleton.STNaVGChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [1], 1);
		PlaceTransporter (TransporterFactory.singleton.STNaVGChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [1], 2);
		PlaceTransporter (TransporterFactory.singleton.STNaVGChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [1], 3);
		PlaceTransporter (TransporterFactory.singleton.STClLigandChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [1], 4);
		PlaceTransporter (TransporterFactory.singleton.STClLigandChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [1], 6);
		PlaceTransporter (TransporterFactory.singleton.STClLigandChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [1], 8);
		PlaceTransporter (TransporterFactory.singleton.STClLigandChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [1], 9);
		PlaceTransporter (TransporterFactory.singleton.STClLigandChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [1], 11);
		PlaceTransporter (TransporterFactory.singleton.STClLigandChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [1], 13);
		PlaceTransporter (TransporterFactory.singleton.STNaVGChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [1], 14);
		PlaceTransporter (TransporterFactory.singleton.STNaVGChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [1], 15);
		PlaceTransporter (TransporterFactory.singleton.STNaVGChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [1], 16);
		
		// Each vesicle gets a v-SNARE at its slot 0, which RegisterSNAREs pairs with a t-SNARE
		// slot on membranes[0]: vesicle 2 with slot 6 and vesicle 3 with slot 10. These slot
		// numbers must match the ones given to PlaceMembraneSnare above. The as-cast gives null
		// when the membrane is not a Vesicle, and the wrapper then calls a method on that null.
		PlaceMembraneSnare (spaceContainer.membranes [2], 0);
		RegisterSNAREs (spaceContainer.membranes [2] as Vesicle, 0, spaceContainer.membranes [0], 6);
		
		PlaceMembraneSnare (spaceContainer.membranes [3], 0);
		RegisterSNAREs (spaceContainer.membranes [3] as Vesicle, 0, spaceContainer.membranes [0], 10);
		
		// Each Spawn call starts its own coroutine, so the batches run side by side. At 0.05 s per
		// particle, each 25-particle Na batch takes about 1.25 s of scaled time, and
		// AfterAllSpawnedEvent waits for the slowest batch.
		Spawn (5, ParticleFactory.ParticleEnum.Ca, spaceContainer.regions [0], spaceContainer.regions [0].spawnPoints [0]);
		Spawn (4, ParticleFactory.ParticleEnum.Ca, spaceContainer.regions [0], spaceContainer.regions [0].spawnPoints [1]);
		Spawn (4, ParticleFactory.ParticleEnum.Ca, spaceContainer.regions [0], spaceContainer.regions [0].spawnPoints [2]);
		
		Spawn (25, ParticleFactory.ParticleEnum.Na, spaceContainer.regions [0], spaceContainer.regions [0].spawnPoints [0]);
		Spawn (25, ParticleFactory.ParticleEnum.Na, spaceContainer.regions [0], spaceContainer.regions [0].spawnPoints [1]);
		Spawn (25, ParticleFactory.ParticleEnum.Na, spaceContainer.regions [0], spaceContainer.regions [0].spawnPoints [2]);
		
		Spawn (5, ParticleFactory.ParticleEnum.Cl, spaceContainer.regions [0], spaceContainer.regions [0].spawnPoints [0]);
		Spawn (2, ParticleFactory.ParticleEnum.Cl, spaceContainer.regions [0], spaceContainer.regions [0].spawnPoints [1]);
		Spawn (2, ParticleFactory.ParticleEnum.Cl, spaceContainer.regions [0], spaceContainer.regions [0].spawnPoints [2]);
		
		// Without a point argument, particles cluster around the region's first spawn point.
		Spawn (10, ParticleFactory.ParticleEnum.K, spaceContainer.regions [1]);
		Spawn (5, ParticleFactory.ParticleEnum.ATP, spaceContainer.regions [1]);
		
		Spawn (5, ParticleFactory.ParticleEnum.GABA, spaceContainer.regions [3]);
		Spawn (5, ParticleFactory.ParticleEnum.GABA, spaceContainer.regions [4]);
		
		// Set once every Spawn call has started, not once the particles exist; CoSpawn keeps
		// creating them over the following frames.
		gabaSceneLoaded = true;
		
	}
	
	/// <summary>
	/// Builds the same frame as LoadGabaScene but with a different channel mix on both membranes,
	/// acetylcholinesterase on membranes[1], Ach in the vesicle regions in place of GABA, and K
	/// split over two points in region 1.
	/// </summary>
	public void LoadSTScene () {
		
		if(Background != null) {
			DestroyScene ();
		}
		
		Background = new GameObject("DynamicBackground");
		
		ColliderRegionManager.makeColliderRegions (32, false, new Vector3(-16f, -16f, -16));
		spaceContainer = new SpaceContainer (Background, new Vector3 (-16f, -16f, 0f), new Vector3 (16f, 16f, 0f));
		spaceContainer.AddMembrane (new Vector2[] { new Vector2 (-17f, 0f), new Vector2 (-2f, 4f), new Vector2 (16f, 16f) }, -1, 0, false);
		spaceContainer.AddMembrane (new Vector2[] { new Vector2 (-14f, -17f), new Vector2 (3f, -3f), new Vector2 (16f, 2f) }, -1, 0, true);

		spaceContainer.AddMembrane (new Vector2 (-6f, 13), 2f, 1); //vesicle
		spaceContainer.AddMembrane (new Vector2 (1f, 14), 2f, 1);

		spaceContainer.regions [0].spawnPoints.Add (Vector3.zero);
		spaceContainer.regions [0].spawnPoints.Add (new Vector3(9f, 6f, 0f));
		spaceContainer.regions [0].spawnPoints.Add (new Vector3(-8f, -5f, 0f));

		spaceContainer.regions [1].spawnPoints.Add (new Vector3(-10f, 7f, 0f));
		// Region 1's second point sits at (7.75, 13.75) here, where LoadGabaScene uses (2, 10).
		spaceContainer.regions [1].spawnPoints.Add (new Vector3(7.75f, 13.75f, 0f));
		spaceContainer.regions [2].spawnPoints.Add (new Vector3(3f, -10f, 0f));
		spaceContainer.regions [2].spawnPoints.Add (new Vector3(10f, -4f, 0f));
		spaceContainer.regions [3].spawnPoints.Add (new Vector3(-6f, 13f));
		spaceContainer.regions [4].spawnPoints.Add (new Vector3(1f, 14f));

		//TRANSPORTERS
		PlaceTransporter (TransporterFactory.singleton.STKVGChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [0], 0);
		PlaceTransporter (TransporterFactory.singleton.STCaVGChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [0], 1);
		PlaceTransporter (TransporterFactory.singleton.STKVGChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [0], 2);
		PlaceTransporter (TransporterFactory.singleton.STCaVGChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [0], 3);
		PlaceTransporter (TransporterFactory.singleton.STCaPumpPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [0], 4);
		PlaceTransporter (TransporterFactory.singleton.STCaVGChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [0], 5);
		PlaceMembraneSnare(spaceContainer.membranes [0], 6);
		PlaceTransporter (TransporterFactory.singleton.STCaVGChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [0], 8);
		PlaceTransporter (TransporterFactory.singleton.STCaPumpPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [0], 9);
		PlaceMembraneSnare(spaceContainer.membranes [0], 10);
		PlaceTransporter (TransporterFactory.singleton.STCaVGChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [0], 12);
		PlaceTransporter (TransporterFactory.singleton.STCaPumpPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [0], 13);
		PlaceTransporter (TransporterFactory.singleton.STCaVGChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [0], 14);
		PlaceTransporter (TransporterFactory.singleton.STKVGChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [0], 15);
		PlaceTransporter (TransporterFactory.singleton.STCaVGChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [0], 16);
		PlaceTransporter (TransporterFactory.singleton.STKVGChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [0], 17);
		
		PlaceTransporter (TransporterFactory.singleton.STCaVGChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [1], 1);
		PlaceTransporter (TransporterFactory.singleton.STCaVGChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [1], 2);
		PlaceTransporter (TransporterFactory.singleton.STCaVGChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [1], 3);
		PlaceTransporter (TransporterFactory.singleton.STNaLigandChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [1], 4);
		// The esterase is fetched as AchEsterase here and as MembraneObject in the other slots;
		// either way PlaceTransporter receives it as a MembraneObject.
		PlaceTransporter (TransporterFactory.singleton.AchEsterasePrefab.GetComponent<AchEsterase>(), spaceContainer.membranes [1], 5);
		PlaceTransporter (TransporterFactory.singleton.STNaLigandChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [1], 6);
		PlaceTransporter (TransporterFactory.singleton.AchEsterasePrefab.GetComponent<MembraneObject>(), spaceContainer.membranes [1], 7);
		PlaceTransporter (TransporterFactory.singleton.STNaLigandChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [1], 8);
		PlaceTransporter (TransporterFactory.singleton.STNaLigandChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [1], 9);
		PlaceTransporter (TransporterFactory.singleton.AchEsterasePrefab.GetComponent<MembraneObject>(), spaceContainer.membranes [1], 10);
		PlaceTransporter (TransporterFactory.singleton.STNaLigandChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [1], 11);
		PlaceTransporter (TransporterFactory.singleton.AchEsterasePrefab.GetComponent<MembraneObject>(), spaceContainer.membranes [1], 12);
		PlaceTransporter (TransporterFactory.singleton.STNaLigandChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [1], 13);
		PlaceTransporter (TransporterFactory.singleton.STCaVGChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [1], 14);
		PlaceTransporter (TransporterFactory.singleton.STCaVGChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [1], 15);
		PlaceTransporter (TransporterFactory.singleton.STCaVGChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [1], 16);

		PlaceMembraneSnare(spaceContainer.membranes [2], 0);
		RegisterSNAREs (spaceContainer.membranes [2] as Vesicle, 0, spaceContainer.membranes [0], 6);

		PlaceMembraneSnare(spaceContainer.membranes [3], 0);
		RegisterSNAREs (spaceContainer.membranes [3] as Vesicle, 0, spaceContainer.membranes [0], 10);
		
		// This method makes eleven Spawn calls, so coroutineCount rises by 11.
		// AfterAllSpawnedEvent fires once the 22-particle Na batches, the longest at about 1.1 s,
		// are done.
		Spawn (5, ParticleFactory.ParticleEnum.Ca, spaceContainer.regions [0], spaceContainer.regions [0].spawnPoints [0]);
		Spawn (4, ParticleFactory.ParticleEnum.Ca, spaceContainer.regions [0], spaceContainer.regions [0].spawnPoints [1]);
		Spawn (4, ParticleFactory.ParticleEnum.Ca, spaceContainer.regions [0], spaceContainer.regions [0].spawnPoints [2]);
		
		Spawn (22, ParticleFactory.ParticleEnum.Na, spaceContainer.regions [0], spaceContainer.regions [0].spawnPoints [0]);
		Spawn (22, ParticleFactory.ParticleEnum.Na, spaceContainer.regions [0], spaceContainer.regions [0].spawnPoints [1]);
		Spawn (22, ParticleFactory.ParticleEnum.Na, spaceContainer.regions [0], spaceContainer.regions [0].spawnPoints [2]);
	
		Spawn (10, ParticleFactory.ParticleEnum.K, spaceContainer.regions [1], spaceContainer.regions [1].spawnPoints [0]);
		Spawn (10, ParticleFactory.ParticleEnum.K, spaceContainer.regions [1], spaceContainer.regions [1].spawnPoints [1]);
		
		Spawn (5, ParticleFactory.ParticleEnum.ATP, spaceContainer.regions [1]);

		Spawn (5, ParticleFactory.ParticleEnum.Ach, spaceContainer.regions [3]);
		Spawn (5, ParticleFactory.ParticleEnum.Ach, spaceContainer.regions [4]);

		stSceneLoaded = true;
	}
	
	/// <summary>
	/// Builds the ST frame in its post-fusion state. The vesicles start nearer membranes[0], no Ach
	/// is spawned, and ten Ca start at (0.13, 9.8) in region 1. At the end both vesicles move to
	/// the membrane and all SNAREs are enabled.
	/// </summary>
	public void LoadSTScene_PostFusion () {
		
		if(Background != null) {
			DestroyScene ();
		}
		
		Background = new GameObject("DynamicBackground");
		
		// The z origin is written as -16f here, while the other loaders pass the int -16; both
		// give the same Vector3.
		ColliderRegionManager.makeColliderRegions (32, false, new Vector3(-16f, -16f, -16f));
		spaceContainer = new SpaceContainer (Background, new Vector3 (-16f, -16f, 0f), new Vector3 (16f, 16f, 0f));
		spaceContainer.AddMembrane (new Vector2[] { new Vector2 (-17f, 0f), new Vector2 (-2f, 4f), new Vector2 (16f, 16f) }, -1, 0, false);
		spaceContainer.AddMembrane (new Vector2[] { new Vector2 (-14f, -17f), new Vector2 (3f, -3f), new Vector2 (16f, 2f) }, -1, 0, true);
		
		spaceContainer.AddMembrane (new Vector2 (-3.75f, 7), 2f, 1); //vesicle
		spaceContainer.AddMembrane (new Vector2 (2.8f, 10.5f), 2f, 1);
		
		spaceContainer.regions [0].spawnPoints.Add (Vector3.zero);
		spaceContainer.regions [0].spawnPoints.Add (new Vector3(9f, 6f, 0f));
		spaceContainer.regions [0].spawnPoints.Add (new Vector3(-8f, -5f, 0f));
		
		spaceContainer.regions [1].spawnPoints.Add (new Vector3(-10f, 7f, 0f));
		spaceContainer.regions [1].spawnPoints.Add (new Vector3(7.75f, 13.75f, 0f));
		spaceContainer.regions [2].spawnPoints.Add (new Vector3(3f, -10f, 0f));
		spaceContainer.regions [2].spawnPoints.Add (new Vector3(10f, -4f, 0f));
		spaceContainer.regions [3].spawnPoints.Add (new Vector3(-6f, 13f));
		spaceContainer.regions [4].spawnPoints.Add (new Vector3(1f, 14f));
		
		//TRANSPORTERS
		PlaceTransporter (TransporterFactory.singleton.STKVGChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [0], 0);
		PlaceTransporter (TransporterFactory.singleton.STCaVGChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [0], 1);
		PlaceTransporter (TransporterFactory.singleton.STKVGChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [0], 2);
		PlaceTransporter (TransporterFactory.singleton.STCaVGChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [0], 3);
		PlaceTransporter (TransporterFactory.singleton.STCaPumpPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [0], 4);
		PlaceTransporter (TransporterFactory.singleton.STCaVGChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [0], 5);
		PlaceMembraneSnare(spaceContainer.membranes [0], 6);
		PlaceTransporter (TransporterFactory.singleton.STCaVGChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [0], 8);
		PlaceTransporter (TransporterFactory.singleton.STCaPumpPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [0], 9);
		PlaceMembraneSnare(spaceContainer.membranes [0], 10);
		PlaceTransporter (TransporterFactory.singleton.STCaVGChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [0], 12);
		PlaceTransporter (TransporterFactory.singleton.STCaPumpPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [0], 13);
		PlaceTransporter (TransporterFactory.singleton.STCaVGChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [0], 14);
		PlaceTransporter (TransporterFactory.singleton.STKVGChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [0], 15);
		PlaceTransporter (TransporterFactory.singleton.STCaVGChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [0], 16);
		PlaceTransporter (TransporterFactory.singleton.STKVGChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [0], 17);
		
		PlaceTransporter (TransporterFactory.singleton.STCaVGChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [1], 1);
		PlaceTransporter (TransporterFactory.singleton.STCaVGChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [1], 2);
		PlaceTransporter (TransporterFactory.singleton.STCaVGChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [1], 3);
		PlaceTransporter (TransporterFactory.singleton.STNaLigandChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [1], 4);
		PlaceTransporter (TransporterFactory.singleton.AchEsterasePrefab.GetComponent<AchEsterase>(), spaceContainer.membranes [1], 5);
		PlaceTransporter (TransporterFactory.singleton.STNaLigandChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [1], 6);
		PlaceTransporter (TransporterFactory.singleton.AchEsterasePrefab.GetComponent<MembraneObject>(), spaceContainer.membranes [1], 7);
		PlaceTransporter (TransporterFactory.singleton.STNaLigandChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [1], 8);
		PlaceTransporter (TransporterFactory.singleton.STNaLigandChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [1], 9);
		PlaceTransporter (TransporterFactory.singleton.AchEsterasePrefab.GetComponent<MembraneObject>(), spaceContainer.membranes [1], 10);
		PlaceTransporter (TransporterFactory.singleton.STNaLigandChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [1], 11);
		PlaceTransporter (TransporterFactory.singleton.AchEsterasePrefab.GetComponent<MembraneObject>(), spaceContainer.membranes [1], 12);
		PlaceTransporter (TransporterFactory.singleton.STNaLigandChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [1], 13);
		PlaceTransporter (TransporterFactory.singleton.STCaVGChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [1], 14);
		PlaceTransporter (TransporterFactory.singleton.STCaVGChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [1], 15);
		PlaceTransporter (TransporterFactory.singleton.STCaVGChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [1], 16);
		
		PlaceMembraneSnare(spaceContainer.membranes [2], 0);	
		RegisterSNAREs (spaceContainer.membranes [2] as Vesicle, 0, spaceContainer.membranes [0], 6);
		
		PlaceMembraneSnare(spaceContainer.membranes [3], 0);
		RegisterSNAREs (spaceContainer.membranes [3] as Vesicle, 0, spaceContainer.membranes [0], 10);
		
		Spawn (4, ParticleFactory.ParticleEnum.Ca, spaceContainer.regions [0], spaceContainer.regions [0].spawnPoints [1]);
		
		Spawn (22, ParticleFactory.ParticleEnum.Na, spaceContainer.regions [0], spaceContainer.regions [0].spawnPoints [0]);
		Spawn (22, ParticleFactory.ParticleEnum.Na, spaceContainer.regions [0], spaceContainer.regions [0].spawnPoints [1]);
		Spawn (22, ParticleFactory.ParticleEnum.Na, spaceContainer.regions [0], spaceContainer.regions [0].spawnPoints [2]);
		
		Spawn (10, ParticleFactory.ParticleEnum.K, spaceContainer.regions [1], spaceContainer.regions [1].spawnPoints [0]);
		Spawn (10, ParticleFactory.ParticleEnum.K, spaceContainer.regions [1], spaceContainer.regions [1].spawnPoints [1]);
		
		Spawn (5, ParticleFactory.ParticleEnum.ATP, spaceContainer.regions [1]);
		
		Spawn (10, ParticleFactory.ParticleEnum.Ca, spaceContainer.regions [1], new Vector3(0.13f, 9.8f, 0f));
		Spawn (4, ParticleFactory.ParticleEnum.Ca, spaceContainer.regions [0]);
		
		// These calls run right after the Spawn coroutines start, so the vesicles move while
		// particles are still being created over the next frames.
		spaceContainer.vesicles[0].MoveToMembrane ();
		spaceContainer.vesicles[1].MoveToMembrane ();
		spaceContainer.EnableAllSnares ();
		stSceneLoaded_PostFusion = true;
	}
	
	/// <summary>
	/// Matches LoadSTScene except that membranes[1] carries Na voltage-gated channels in slots 1 to
	/// 3 and 14 to 16, where LoadSTScene uses Ca voltage-gated ones. The particle counts are the
	/// same.
	/// </summary>
	public void LoadSTScene_NeuronStim () {
		
		if(Background != null) {
			DestroyScene ();
		}
		
		Background = new GameObject("DynamicBackground");
		
		ColliderRegionManager.makeColliderRegions (32, false, new Vector3(-16f, -16f, -16));
		spaceContainer = new SpaceContainer (Background, new Vector3 (-16f, -16f, 0f), new Vector3 (16f, 16f, 0f));
		spaceContainer.AddMembrane (new Vector2[] { new Vector2 (-17f, 0f), new Vector2 (-2f, 4f), new Vector2 (16f, 16f) }, -1, 0, false);
		spaceContainer.AddMembrane (new Vector2[] { new Vector2 (-14f, -17f), new Vector2 (3f, -3f), new Vector2 (16f, 2f) }, -1, 0, true);
		spaceContainer.AddMembrane (new Vector2 (-6f, 13), 2f, 1); //vesicle
		spaceContainer.AddMembrane (new Vector2 (1f, 14), 2f, 1);
		
		spaceContainer.regions [0].spawnPoints.Add (Vector3.zero);
		spaceContainer.regions [0].spawnPoints.Add (new Vector3(9f, 6f, 0f));
		spaceContainer.regions [0].spawnPoints.Add (new Vector3(-8f, -5f, 0f));
		
		spaceContainer.regions [1].spawnPoints.Add (new Vector3(-10f, 7f, 0f));
		spaceContainer.regions [1].spawnPoints.Add (new Vector3(7.75f, 13.75f, 0f));
		spaceContainer.regions [2].spawnPoints.Add (new Vector3(3f, -10f, 0f));
		spaceContainer.regions [2].spawnPoints.Add (new Vector3(10f, -4f, 0f));
		spaceContainer.regions [3].spawnPoints.Add (new Vector3(-6f, 13f));
		spaceContainer.regions [4].spawnPoints.Add (new Vector3(1f, 14f));
		
		//TRANSPORTERS
		PlaceTransporter (TransporterFactory.singleton.STKVGChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [0], 0);
		PlaceTransporter (TransporterFactory.singleton.STCaVGChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [0], 1);
		PlaceTransporter (TransporterFactory.singleton.STKVGChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [0], 2);
		PlaceTransporter (TransporterFactory.singleton.STCaVGChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [0], 3);
		PlaceTransporter (TransporterFactory.singleton.STCaPumpPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [0], 4);
		PlaceTransporter (TransporterFactory.singleton.STCaVGChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [0], 5);
		PlaceMembraneSnare(spaceContainer.membranes [0], 6);
		PlaceTransporter (TransporterFactory.singleton.STCaVGChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [0], 8);
		PlaceTransporter (TransporterFactory.singleton.STCaPumpPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [0], 9);
		PlaceMembraneSnare(spaceContainer.membranes [0], 10);
		PlaceTransporter (TransporterFactory.singleton.STCaVGChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [0], 12);
		PlaceTransporter (TransporterFactory.singleton.STCaPumpPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [0], 13);
		PlaceTransporter (TransporterFactory.singleton.STCaVGChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [0], 14);
		PlaceTransporter (TransporterFactory.singleton.STKVGChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [0], 15);
		PlaceTransporter (TransporterFactory.singleton.STCaVGChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [0], 16);
		PlaceTransporter (TransporterFactory.singleton.STKVGChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [0], 17);
		
		PlaceTransporter (TransporterFactory.singleton.STNaVGChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [1], 1);
		PlaceTransporter (TransporterFactory.singleton.STNaVGChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [1], 2);
		PlaceTransporter (TransporterFactory.singleton.STNaVGChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [1], 3);
		PlaceTransporter (TransporterFactory.singleton.STNaLigandChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [1], 4);
		PlaceTransporter (TransporterFactory.singleton.AchEsterasePrefab.GetComponent<AchEsterase>(), spaceContainer.membranes [1], 5);
		PlaceTransporter (TransporterFactory.singleton.STNaLigandChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [1], 6);
		PlaceTransporter (TransporterFactory.singleton.AchEsterasePrefab.GetComponent<MembraneObject>(), spaceContainer.membranes [1], 7);
		PlaceTransporter (TransporterFactory.singleton.STNaLigandChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [1], 8);
		PlaceTransporter (TransporterFactory.singleton.STNaLigandChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [1], 9);
		PlaceTransporter (TransporterFactory.singleton.AchEsterasePrefab.GetComponent<MembraneObject>(), spaceContainer.membranes [1], 10);
		PlaceTransporter (TransporterFactory.singleton.STNaLigandChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [1], 11);
		PlaceTransporter (TransporterFactory.singleton.AchEsterasePrefab.GetComponent<MembraneObject>(), spaceContainer.membranes [1], 12);
		PlaceTransporter (TransporterFactory.singleton.STNaLigandChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [1], 13);
		PlaceTransporter (TransporterFactory.singleton.STNaVGChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [1], 14);
		PlaceTransporter (TransporterFactory.singleton.STNaVGChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [1], 15);
		PlaceTransporter (TransporterFactory.singleton.STNaVGChannelPrefab.GetComponent<STTransporter>(), spaceContainer.membranes [1], 16);
		
		PlaceMembraneSnare (spaceContainer.membranes [2], 0);
		RegisterSNAREs (spaceContainer.membranes [2] as Vesicle, 0, spaceContainer.membranes [0], 6);
		
		PlaceMembraneSnare (spaceContainer.membranes [3], 0);
		RegisterSNAREs (spaceContainer.membranes [3] as Vesicle, 0, spaceContainer.membranes [0], 10);
		
		Spawn (5, ParticleFactory.ParticleEnum.Ca, spaceContainer.regions [0], spaceContainer.regions [0].spawnPoints [0]);
		Spawn (4, ParticleFactory.ParticleEnum.Ca, spaceContainer.regions [0], spaceContainer.regions [0].spawnPoints [1]);
		Spawn (4, ParticleFactory.ParticleEnum.Ca, spaceContainer.regions [0], spaceContainer.regions [0].spawnPoints [2]);
		
		Spawn (22, ParticleFactory.ParticleEnum.Na, spaceContainer.regions [0], spaceContainer.regions [0].spawnPoints [0]);
		Spawn (22, ParticleFactory.ParticleEnum.Na, spaceContainer.regions [0], spaceContainer.regions [0].spawnPoints [1]);
		Spawn (22, ParticleFactory.ParticleEnum.Na, spaceContainer.regions [0], spaceContainer.regions [0].spawnPoints [2]);
		
		Spawn (10, ParticleFactory.ParticleEnum.K, spaceContainer.regions [1], spaceContainer.regions [1].spawnPoints [0]);
		Spawn (10, ParticleFactory.ParticleEnum.K, spaceContainer.regions [1], spaceContainer.regions [1].spawnPoints [1]);
		
		Spawn (5, ParticleFactory.ParticleEnum.ATP, spaceContainer.regions [1]);

		Spawn (5, ParticleFactory.ParticleEnum.Ach, spaceContainer.regions [3]);
		Spawn (5, ParticleFactory.ParticleEnum.Ach, spaceContainer.regions [4]);
		
		stSceneLoaded_StimNeuron = true;
	}
	/// <summary>
	/// Builds only the shared frame and its spawn points, with no transporters or particles, and
	/// sets no loaded flag.
	/// </summary>
	public void LoadTester() {
		if(Background != null) {
			DestroyScene ();
		}
		Background = new GameObject("DynamicBackground");
		
		ColliderRegionManager.makeColliderRegions (32, false, new Vector3(-16f, -16f, -16));
		spaceContainer = new SpaceContainer (Background, new Vector3 (-16f, -16f, 0f), new Vector3 (16f, 16f, 0f));
		spaceContainer.AddMembrane (new Vector2[] { new Vector2 (-17f, 0f), new Vector2 (-2f, 4f), new Vector2 (16f, 16f) }, -1, 0, false);
		spaceContainer.AddMembrane (new Vector2[] { new Vector2 (-14f, -17f), new Vector2 (3f, -3f), new Vector2 (16f, 2f) }, -1, 0, true);
		spaceContainer.AddMembrane (new Vector2 (-6f, 13), 2f, 1); //vesicle
		spaceContainer.AddMembrane (new Vector2 (1f, 14), 2f, 1);
		
		spaceContainer.regions [0].spawnPoints.Add (Vector3.zero);
		spaceContainer.regions [0].spawnPoints.Add (new Vector3(9f, 6f, 0f));
		spaceContainer.regions [0].spawnPoints.Add (new Vector3(-8f, -5f, 0f));
		
		spaceContainer.regions [1].spawnPoints.Add (new Vector3(-10f, 7f, 0f));
		spaceContainer.regions [1].spawnPoints.Add (new Vector3(7.75f, 13.75f, 0f));
		spaceContainer.regions [2].spawnPoints.Add (new Vector3(3f, -10f, 0f));
		spaceContainer.regions [2].spawnPoints.Add (new Vector3(10f, -4f, 0f));
		spaceContainer.regions [3].spawnPoints.Add (new Vector3(-6f, 13f));
		spaceContainer.regions [4].spawnPoints.Add (new Vector3(1f, 14f));
	}
	
	void Start() { }

	public void setDefaultState (string pageName, List<SimulationRequirement> requirements,
		List<VoltageTracker.VoltagePoint> voltPoints, int anionCount, int cationCount,
			float leastNegativeVoltage, float mostNegativeVoltage) {
		Simulation newState = new Simulation();
	}

	private List<KeyValuePair<string, Simulation>> defaultStates = new List<KeyValuePair<string, Simulation>>();

	/// <summary>
	/// Collision detection runs after every Update of the frame. It is skipped while paused or
	/// softPause is set; pausedWithNoSave does not stop it.
	/// </summary>
	void LateUpdate () {
		if(!paused && !softPause) {
			ColliderRegionManager.singelton.Detect();
		}
	}

	void Update () {
		// Runs once per request and only while the simulation is running; until then the request
		// waits.
		if(simulationRunning && resizeBorders) {
			resizeBorders = false;
			setBorderSize(1f);
		}
		if(resetTimeScaleBool) {
			ResetTimeScale();
		}
		// Below normal speed the fixed step shrinks with the scale: a default of 0.02 at scale 0.2
		// gives 0.004, which keeps about 50 physics steps per real second. At scale 1 or above the
		// step stays at the default.
		if(currentTimeScale < 1f) {
			currentFixedDeltaTime = defaultFixedDeltaTime * currentTimeScale;
		}
		else {
			currentFixedDeltaTime = defaultFixedDeltaTime;
		}
		
		// Unity's values are overwritten every frame, so anything that sets Time.timeScale
		// directly is undone on the next Update.
		Time.timeScale = currentTimeScale;
		Time.fixedDeltaTime = currentFixedDeltaTime;
		
		// Music pitch follows speed. Scale 3 gives pitch 2, a scale of 0.1 or less gives pitch 0,
		// and scales above 0.1 up to 1 are used unchanged.
		if(currentTimeScale > 1f) {
			MusicManager.changePitch (currentTimeScale / 1.5f);
		}
		else if(currentTimeScale <= .1f) {
			MusicManager.changePitch (0);
		}
		else {
			MusicManager.changePitch (currentTimeScale);
		}
	}
	
	
	/// <summary>
	/// HUD lines are set up before the running flag is set; that flag is what enables the border
	/// resize in Update.
	/// </summary>
	public void StartSimulation() {
		HudLines.singleton.InitializeEverything();
		simulationRunning = true;
	}

	public bool GetSimulationRunning()
	{
		return simulationRunning;
	}

	/// <summary>
	/// StopAllCoroutines also ends oneSecond, which only setupSimulationManager starts, along with
	/// any spawns and fades. The static membranes and containers are cleared only when they are
	/// assigned.
	/// </summary>
	public void StopSimulation() {
		currentTimeScale = 1f;
		currentFixedDeltaTime = defaultFixedDeltaTime;
		StopAllCoroutines();
		simulationRunning = false;
		if(leftMembrane != null) {
			leftMembrane.RemoveAllTransporters();
		}
		if(rightMembrane != null) {
			rightMembrane.RemoveAllTransporters();
		}
		if(leftParticleContainer != null) leftParticleContainer.ClearAll();
		if(middleParticleContainer != null) middleParticleContainer.ClearAll();
		if(rightParticleContainer != null) rightParticleContainer.ClearAll();

	}
	
	/// <summary>
	/// Counts elapsed seconds and raises onTime with the running total: 1, 2, 3 and so on.
	/// WaitForSeconds uses scaled time, so the count stalls at time scale 0, and at 0.5 each tick
	/// takes two real seconds. The loop ends at the first check after paused is set without
	/// pausedWithNoSave, and UnPause does not start it again.
	/// </summary>
	public IEnumerator oneSecond() {
		int i = 0;
		while(!paused || pausedWithNoSave) {
			yield return new WaitForSeconds(1f);
			i++;
			if(onTime != null) {
				onTime(i);
			}
		}
	}
	
	/// <summary>
	/// These overloads default to slowing time to 0.2 and, for GameObject targets, to a camera
	/// depth of -3 at the target's x and y.
	/// </summary>
	public void TransportZoom(Vector3 pos) {
		TransportZoom(pos, .2f);
	}
	
	public void TransportZoom(GameObject transporter) {
		TransportZoom(transporter, 0.2f);
	}
	
	public void TransportZoom(GameObject transporter, float slowAmt) {
		TransportZoom (transporter, slowAmt, -3f);
	}
	
	public void TransportZoom(GameObject transporter, float slowAmt, float depth) {
		// Started by name, as is the nested slowTime, so Pause can stop slowTime through the
		// string form of StopCoroutine.
		StartCoroutine("slowZoom", slowAmt);
		CameraController.ZoomToPosition(new Vector3(transporter.transform.position.x, transporter.transform.position.y, depth));
	}
	
	public void TransportZoom(Vector3 position, float slowAmt) {
		StartCoroutine("slowZoom", slowAmt);
		CameraController.ZoomToPosition(position);
	}
	
	/// <summary>
	/// resetTime eases the time scale back to the value the last slowTime saved in prevTimeScale.
	/// </summary>
	public void TransportZoomOut() {
		StartCoroutine("resetTime");
		CameraController.ResetCameraToDefaultPosition();
	}

	/// <summary>
	/// Goes through slowTime, so prevTimeScale records the old scale and a later TransportZoomOut
	/// returns to it.
	/// </summary>
	public void SetTimeScale(float newScale) {
		StartCoroutine("slowTime", newScale);
	}
	
	/// <summary>
	/// Yielding on the nested coroutine holds AfterZoomEvent back until slowTime has finished, one
	/// frame after the scale changed.
	/// </summary>
	private IEnumerator slowZoom(float slowAmt) {
		yield return StartCoroutine ("slowTime", slowAmt);

		if(AfterZoomEvent != null) AfterZoomEvent ();
	}
	
	/// <summary>
	/// Saves the current scale in prevTimeScale before replacing it; resetTime and UnPause restore
	/// that value. The new scale reaches Unity at the next Update.
	/// </summary>
	private IEnumerator slowTime(float slowAmt) {
		isSlowing = true;
		prevTimeScale = currentTimeScale;
		currentTimeScale = slowAmt;
		isSlowing = false;
		yield return null;
	}
	
	/// <summary>
	/// Checked by LateUpdate alongside paused; SoftPause itself does not set it.
	/// </summary>
	public bool softPause = false;
	/// <summary>
	/// Deactivates every active particle in every region of spaceContainer and leaves inactive ones
	/// alone. Nothing in this class reactivates them, and spaceContainer must already exist.
	/// </summary>
	public void SoftPause() {
		for(int i = 0; i < spaceContainer.regions.Count; i++) {
			foreach(KeyValuePair<ParticleFactory.ParticleEnum, List<STMolecule> > entry in spaceContainer.regions[i].particlesEnum) {
				for(int j = 0; j < entry.Value.Count; j++) {
					if(entry.Value[j].gameObject.activeSelf) {
						entry.Value[j].gameObject.SetActive(false);
					}
				}
			}
		}
	}

	/// <summary>
	/// Saves Unity's current time settings for UnPause. It then stops the named time coroutines so
	/// none of them writes a new scale over the zero on later frames. Zeroing currentTimeScale
	/// freezes scaled time from the next Update. PauseEvent fires before steering is turned off;
	/// PauseWithNoSave does the two in the reverse order.
	/// </summary>
	public void Pause () {
		MusicManager.PlayMenuSoundFX();
		paused = true;
		timescaleBeforePause = Time.timeScale;
		fixedDeltaTimeBeforePause = Time.fixedDeltaTime;

		StopCoroutine("slowTime");
		StopCoroutine("resetTime");
		StopCoroutine("resetTimeScale");

		currentTimeScale = 0f;
		currentFixedDeltaTime = 0f;
		if(PauseEvent != null) {
			PauseEvent ();
		}
		SetSteering(false);
	}

	/// <summary>
	/// Same as Pause but sets pausedWithNoSave instead of paused, so oneSecond keeps looping and
	/// LateUpdate keeps running collision detection.
	/// </summary>
	public void PauseWithNoSave() {
		MusicManager.PlayMenuSoundFX();
		pausedWithNoSave = true;
		timescaleBeforePause = Time.timeScale;
		fixedDeltaTimeBeforePause = Time.fixedDeltaTime;
		
		StopCoroutine("slowTime");
		StopCoroutine("resetTime");
		StopCoroutine("resetTimeScale");
		
		currentTimeScale = 0f;
		currentFixedDeltaTime = 0f;
		SetSteering(false);
		if(PauseEvent != null) {
			PauseEvent ();
		}
		
	}
	
	/// <summary>
	/// Restores the scale saved at pause time. If a resetTime run was under way, it uses
	/// prevTimeScale instead, the target of that run, and leaves the fixed step for Update to
	/// recompute. Both pause flags are cleared, however the pause began.
	/// </summary>
	public void UnPause () {
		if(!isResetting) {
			currentTimeScale = timescaleBeforePause;
			currentFixedDeltaTime = fixedDeltaTimeBeforePause;
		}
		else {
			currentTimeScale = prevTimeScale;
		}
		if(UnpauseEvent != null) {
			UnpauseEvent ();
		}
		if(paused) {
			paused = false;
		}
		if(pausedWithNoSave) {
			pausedWithNoSave = false;
		}
		SetSteering(true);
		Debug.Log ("simulation Unpause");
		resuming = false;
	}

	public void SetSteering(bool toSteer) {
		if(leftParticleContainer == null && rightParticleContainer != null) return;
	}
	
	/// <summary>
	/// Stops a running resetTime so that two coroutines do not drive the scale at once, then eases
	/// the scale back to 1 over 50 frames unless it is already 1.
	/// </summary>
	public void ResetTimeScale() {
		if(isResetting) {
			StopCoroutine("resetTime");
		}
		resetTimeScaleBool = false;
		while(timerRunning) {
		}
		if(currentTimeScale != 1f) {
			StartCoroutine("resetTimeScale");
		}
	}
	
	/// <summary>
	/// Moves the scale toward 1 in 50 equal per-frame steps. From 3 the difference is 2, so each
	/// frame subtracts 0.04; from 0.2 each frame adds 0.016.
	/// </summary>
	private IEnumerator resetTimeScale() {
		float timeDiff = currentTimeScale - 1f;
		int i = 0;
		while(i < 50) {
			currentTimeScale -= timeDiff / 50f;
			yield return null;
			i++;
		}
		yield return null;
	}
	
	private float prevTimeScale = 1f;
	private bool isSlowing = false;
	private bool isResetting = false;
	
	/// <summary>
	/// Waits while isSlowing is set, then moves toward prevTimeScale by one twenty-fifth of the gap
	/// per frame for 10 frames before snapping to it. From 0.2 back to 1 the gap is 0.8, so each
	/// frame adds 0.032, reaching 0.52 after 10 frames and then jumping to 1. isResetting marks the
	/// run for UnPause and ResetTimeScale.
	/// </summary>
	private IEnumerator resetTime() {
		while(isSlowing) {
			yield return null;
		}
		isResetting = true;
		float timeDiff = prevTimeScale - currentTimeScale;
		int i = 0;
		while(i < 10) {
			currentTimeScale += timeDiff / 25f;
			yield return null;
			i++;
		}
		currentTimeScale = prevTimeScale;
		isResetting = false;
	}
	
	/// <summary>
	/// Unity's fixed step is recorded before any scaling is applied, so defaultFixedDeltaTime is
	/// the unscaled base for every later step. The pool parent is placed on the membraneSim layer.
	/// </summary>
	private void setupSimulationManager () {
		singleton = this;

		defaultFixedDeltaTime = Time.fixedDeltaTime;
		currentFixedDeltaTime = defaultFixedDeltaTime;
		currentTimeScale = 1f;
		
		poolParent = new GameObject("Pooled Objects").GetComponent<Transform>();
		poolParent.parent = transform.parent;
		poolParent.gameObject.layer = LayerMask.NameToLayer("membraneSim");
		mitochondriaList = new List<GameObject>();
		
		StartCoroutine("oneSecond");
	}
	
	/// <summary>
	/// Rebuilds the screen-edge colliders around the main camera's view at the given size.
	/// </summary>
	public void setBorderSize (float borderSize) {
		GenerateScreenBorders.calcScreenBorders("Screen border colliders", null, Camera.main, borderSize);
	}
	
	/// <summary>
	/// Takes collider corners from the screen borders for fixed backgrounds, or from
	/// BackgroundBuilder at its current height for the Dynamic background.
	/// </summary>
	private void getColliderPositions () {
		if(currentBackground != Backgrounds.Dynamic) {
			topLeftPos = GenerateScreenBorders.topLeft;
			topRightPos = GenerateScreenBorders.topRight;
			botLeftPos = GenerateScreenBorders.bottomLeft;
			botRightPos = GenerateScreenBorders.bottomRight;
		}
		else {
			topLeftPos = BackgroundBuilder.GetTopLeft(BackgroundBuilder.currentHeight);
			topRightPos = BackgroundBuilder.GetTopRight(BackgroundBuilder.currentHeight);
			botLeftPos = BackgroundBuilder.GetBottomLeft(BackgroundBuilder.currentHeight);
			botRightPos = BackgroundBuilder.GetBottomRight(BackgroundBuilder.currentHeight);
		}
	}
	
	/// <summary>
	/// A null membrane is ignored; placement and slot handling happen in Membrane.AddTransporter.
	/// </summary>
	public void PlaceTransporter (MembraneObject type, Membrane membrane, int requestPosition = 0) {
		if(membrane != null) {
			membrane.AddTransporter (type, requestPosition);
		}
	}
	
	/// <summary>
	/// Picks a v-SNARE for a Vesicle and a t-SNARE for any other membrane. Because the type
	/// comparison is exact, a subclass of Vesicle gets a t-SNARE.
	/// </summary>
	public void PlaceMembraneSnare(Membrane membrane, int requestPosition = 0) {
		if(membrane != null) {
			MembraneObject snare = membrane.GetType() == typeof(Vesicle) ? TransporterFactory.singleton.vSNARE.GetComponent<MembraneObject>() : TransporterFactory.singleton.tSNARE.GetComponent<MembraneObject>();
			membrane.AddSnare(snare, requestPosition);
		}
	}

	void OnGUI() {
	}
	
	public void RegisterSNAREs(Vesicle vesicle, int vSNAREStartPos, Membrane membrane, int tSNAREStartPos) {
		vesicle.RegisterSNAREs(vSNAREStartPos, membrane, tSNAREStartPos);
	}
	
	/// <summary>
	/// The removal itself is done by Membrane.RemoveTransporter; a null membrane does nothing.
	/// </summary>
	public void RemoveTransporter (string type, Membrane membrane) {
		if(membrane != null) {
			foreach (GameObject trans in membrane.transportersInPositions) {
				if(trans != null) {
					string t = trans.GetComponent<Transporter>().type;
				}
			}
			membrane.RemoveTransporter(type);
		}
	}
	
	public void RemoveTransporter (TransporterFactory.Transporters type, Membrane membrane) {
		if(membrane != null) {
			foreach (GameObject trans in membrane.transportersInPositions) {
				if(trans != null) {
					TransporterFactory.Transporters t = trans.GetComponent<Transporter>().typeEnum;
				}
			}
			membrane.RemoveTransporter(type);
		}
	}
	
	/// <summary>
	/// Repeats the single removal num times; a zero or negative num removes nothing.
	/// </summary>
	public void RemoveTransporter (int num, string type, Membrane membrane) {
		for(int i = 0; i < num; i++) {
			RemoveTransporter(type, membrane);
		}
	}
	
	/// <summary>
	/// Moves the molecule to a random point within 1.25 units of its region's first spawn point in
	/// x and y, with z set to 0. A point of (9, 6) gives x between 7.75 and 10.25 and y between
	/// 4.75 and 7.25. The region needs at least one spawn point.
	/// </summary>
	public void Respawn (STMolecule m) {
		m.transform.position = new Vector3(UnityEngine.Random.Range(m.myRegion.spawnPoints[0].x - 1.25f, m.myRegion.spawnPoints[0].x + 1.25f), UnityEngine.Random.Range(m.myRegion.spawnPoints[0].y - 1.25f, m.myRegion.spawnPoints[0].y + 1.25f), 0f);
	}
	
	/// <summary>
	/// global:: selects the top-level Region class, because inside this class Region names the
	/// nested enum. Particles gather around the region's first spawn point.
	/// </summary>
	public void Spawn (int number, ParticleFactory.ParticleEnum type, global::Region region) {
		Vector3 pos = region.spawnPoints[0];
		StartCoroutine(CoSpawn (number, type, pos, region));
		coroutineCount++;
	}
	
	/// <summary>
	/// The count goes up after StartCoroutine returns; CoSpawn lowers it only after its last
	/// particle.
	/// </summary>
	public void Spawn (int number, ParticleFactory.ParticleEnum type, global::Region region, Vector3 spawnPoint) {
		StartCoroutine(CoSpawn (number, type, spawnPoint, region));
		coroutineCount++;
	}
	
	/// <summary>
	/// Creates one particle per 0.05 s of scaled time. The first appears at once, because a
	/// coroutine runs up to its first yield inside StartCoroutine. Each particle goes under
	/// poolParent at a random point within 1.25 units of position, with unit scale, and is
	/// registered with the region. The whole batch stalls while the time scale is 0.
	/// </summary>
	public IEnumerator CoSpawn(int num, ParticleFactory.ParticleEnum type, Vector3 position, global::Region region) {
		int i = 0;
		while(i < num) {
			STMolecule newPoolParticle = ParticleFactory.make(type);
			GameObject newPoolObject = newPoolParticle.gameObject;
			newPoolObject.transform.parent = poolParent;
			newPoolObject.transform.position = new Vector3(UnityEngine.Random.Range(position.x - 1.25f, position.x + 1.25f), UnityEngine.Random.Range(position.y - 1.25f, position.y + 1.25f), 0f);
			newPoolObject.transform.localScale = Vector3.one;
			region.addParticle(newPoolParticle);
			yield return new WaitForSeconds(0.05f);
			i++;
		}
		if(coroutineCount != 0) coroutineCount--;
		// Fires only for the last outstanding spawn: with three running, the first two lower the
		// count to 2 and then 1, and only the third raises the event.
		if(coroutineCount == 0 && AfterAllSpawnedEvent != null) AfterAllSpawnedEvent ();
		if(AfterSpawnEventEnum != null) AfterSpawnEventEnum(type);
	}
	
	/// <summary>
	/// Defaults to fading rather than switching colours at once.
	/// </summary>
	public void Highlight (List<GameObject> gs, bool onlyMe) {
		Highlight(gs, onlyMe, false);
	}
	
	/// <summary>
	/// Lights gs and dims everything else by fading shared materials. Objects to light are first
	/// moved onto copies of their material, because the shared originals in masterDimDict are about
	/// to fade to dimColor. Each copy fades to highlightColor, and the objects then switch to the
	/// lit copy kept in masterHighlightDict. With onlyMe, earlier highlights not in gs are faded
	/// back to dim first. With now, colours change at once instead of fading.
	/// </summary>
	public void Highlight (List<GameObject> gs, bool onlyMe, bool now) {
		// Earlier highlights leaving the set get a fresh copy of their material, shared per
		// material name, so their fade to dim does not disturb objects still lit by the original.
		if(onlyMe && highlightedObjs.Count > 0) {
			Dictionary<string, Material> resetList = new Dictionary<string, Material>();
			foreach (GameObject highlightObj in highlightedObjs) {
				if(!gs.Contains (highlightObj) && highlightObj != null && GetMaterialToHighlight(highlightObj) != null) {
					if(resetList.ContainsKey(GetMaterialToHighlight(highlightObj).name)) {
						AssignMaterial(highlightObj, resetList[GetMaterialToHighlight(highlightObj).name]);
					}
					else {
						Material resetMat = new Material(GetMaterialToHighlight(highlightObj));
						resetList.Add(resetMat.name, resetMat);
						AssignMaterial(highlightObj, resetMat);
					}
				}
			}
			// Each copy fades to dimColor, and when the fade ends HighlightColor moves the objects
			// using it back onto the master dim material.
			foreach(Material resetMat in resetList.Values) {
				List<GameObject> resetSet = new List<GameObject>();
				foreach (GameObject highlightObj in highlightedObjs) {
					if(!gs.Contains (highlightObj) && GetMaterialToHighlight(highlightObj) == resetMat) {
						resetSet.Add(highlightObj);
					}
				}
				StartCoroutine(HighlightColor(resetSet, resetMat, dimColor));
			}
			// After an onlyMe call, only the objects in gs remain tracked.
			highlightedObjs.Clear();
		}
		// simMaterials join the masters so they dim and reset with the rest.
		foreach(Material mat in simMaterials) {
			if(!masterDimDict.ContainsKey(mat.name)) {
				masterDimDict.Add (mat.name, mat);
			}
		}
		Dictionary<string, Material> copyList = new Dictionary<string, Material>();
		foreach(GameObject g in gs) {
			if(g.activeSelf) {
				Material gMat = GetMaterialToHighlight(g);
				// A lit copy is made once per material name and starts fading toward
				// highlightColor at rate 0.01, far slower than the default 2; the assignments
				// below use it straight away. The check uses gMat.name while the entry is stored
				// under rimMat.name, so the two names must match for the copy to be reused.
				if(!masterDimDict.ContainsKey(gMat.name)) {
					masterDimDict.Add (gMat.name, gMat);
				}
				if(!masterHighlightDict.ContainsKey(gMat.name)) {
					Material rimMat = new Material(gMat);
					masterHighlightDict.Add(rimMat.name, rimMat);
					if(rimMat.color != highlightColor) {
						StartCoroutine(HighlightColor(rimMat, highlightColor, 0.01f));
					}
				}
				// An object whose colour is below highlightColor in all three channels is treated
				// as dimmed. It gets a copy of the master, shared per name within this call, that
				// fades up; any other object goes straight onto the lit copy.
				if(gMat.color.r < highlightColor.r && gMat.color.g < highlightColor.g && gMat.color.b < highlightColor.b) {
					if(copyList.ContainsKey (gMat.name)) {
						AssignMaterial(g, copyList[gMat.name]);
					}
					else {
						Material copyMat = new Material(masterDimDict[gMat.name]);
						copyList.Add(copyMat.name, copyMat);
						AssignMaterial(g, copyMat);
					}
				}
				else {
					AssignMaterial(g, masterHighlightDict[gMat.name]);
				}
			}
			// Inactive objects are tracked too, although no material change reaches them here.
			if(!highlightedObjs.Contains(g)) highlightedObjs.Add(g);
		}
		// For each copy, the active highlighted objects using it are gathered so HighlightColor
		// can move them onto the lit master once the fade ends. With now, the colour jumps and the
		// objects stay on the copy.
		foreach(Material mat in copyList.Values) {
			List<GameObject> setList = new List<GameObject>();
			foreach(GameObject g in highlightedObjs) {
				if(g != null && g.activeSelf) {
					if(GetMaterialToHighlight(g) == mat) {
						setList.Add(g);
					}
				}
			}
			if(now) HighlightColorNow(mat, highlightColor);
			else StartCoroutine(HighlightColor(setList, mat, highlightColor));
		}
		// Every master material then goes to dimColor, either instantly with now or by fading. The
		// materials are shared, so this dims every renderer still using them.
		foreach(Material mat in masterDimDict.Values) {
			if(mat.color != dimColor) {
				if(now) mat.color = dimColor;
				else StartCoroutine(HighlightColor(mat, dimColor));
			}
		}
		foreach(Material mat in simMaterials) {
			if(mat.color != dimColor) {
				if(now) mat.color = dimColor;
				StartCoroutine(HighlightColor(mat, dimColor));
			}
		}
	}
	
	/// <summary>
	/// Finds the material that stands for an object. For objects named "Mitochondria" it is the
	/// first renderer under the first child; otherwise it is the first renderer under a "LODed
	/// Models" child when there is one, or else the first renderer under the object.
	/// GetComponentInChildren skips inactive objects, so when nothing active is found the method
	/// falls back to a two-level search that also sees inactive ones. It returns null, with a
	/// warning, when nothing is found.
	/// </summary>
	private Material GetMaterialToHighlight(GameObject gO) {
		Material returnMat = null;
		if(gO == null) {
			Debug.LogError("Uhoh, trying to get a material of a null gameObject");
		}
		else if(gO.name == "Mitochondria") {
			foreach(Transform child in gO.transform) {
				returnMat = child.GetComponentInChildren<Renderer>().sharedMaterial;
				return returnMat;
			}
		}
		else {
			Transform modelTransform = gO.transform.Find("LODed Models");
			if(modelTransform != null) {
				if(modelTransform.GetComponentInChildren<Renderer>()) {
					returnMat = modelTransform.GetComponentInChildren<Renderer>().sharedMaterial;
				}
				else {
					returnMat = DeepHighlightSearch(modelTransform.gameObject);
				}
			}
			else if(!gO.GetComponentInChildren<Renderer>()) {
				Debug.LogWarning ("Uhoh, object is disabled, deep search required");
				Debug.Log (gO.name + " active: " + gO.activeSelf);
				Debug.Log ("child count" + gO.transform.childCount);
				returnMat = DeepHighlightSearch(gO);
			}
			else {
				returnMat = gO.GetComponentInChildren<Renderer>().sharedMaterial;
			}
		}
		if (returnMat == null) {
			Debug.LogWarning ("Uhoh, didn't find a material for highlighting");
		}
		return returnMat;
	}
	/// <summary>
	/// Checks each child, and then that child's own children when the child has no renderer; deeper
	/// levels are not searched. Transform enumeration includes inactive children. Returns the first
	/// shared material found, or null with an error.
	/// </summary>
	private Material DeepHighlightSearch(GameObject gO) {
		foreach(Transform child in gO.transform) {
			if(child.GetComponent<Renderer>()) {
				return child.GetComponent<Renderer>().sharedMaterial;
			}
			else {
				foreach(Transform grandChild in child.transform) {
					if(grandChild.GetComponent<Renderer>()) {
						return grandChild.GetComponent<Renderer>().sharedMaterial;
					}
				}
			}
		}
		Debug.LogError("Could not find material");
		return null;
	}
	
	/// <summary>
	/// For active objects, sets every active renderer in the same subtree that
	/// GetMaterialToHighlight reads. Inactive objects go through the two-level DeepAssignMaterial
	/// instead. Setting sharedMaterial means no per-renderer material instance is created.
	/// </summary>
	private void AssignMaterial(GameObject gO, Material m) {
		if(gO.activeSelf) {
			if(gO.name == "Mitochondria") {
				foreach(Transform child in gO.transform) {
					Renderer[] childRenderers = child.GetComponentsInChildren<Renderer>();
					foreach(Renderer childRenderer in childRenderers) {
						childRenderer.sharedMaterial = m;
					}
				}
			}
			else {
				Transform modelTransform = gO.transform.Find("LODed Models");
				if(modelTransform != null) {
					Renderer[] childRenderers = modelTransform.GetComponentsInChildren<Renderer>();
					foreach(Renderer childRenderer in childRenderers) {
						childRenderer.sharedMaterial = m;
					}
				}
				else {
					Renderer[] childRenderers = gO.GetComponentsInChildren<Renderer>();
					foreach(Renderer childRenderer in childRenderers) {
						childRenderer.sharedMaterial = m;
					}
				}
			}
		}
		else {
			Debug.LogWarning("Trying to assign to an inactive gameObject, deep assign requried");
			DeepAssignMaterial(gO, m);
		}
	}
	
	/// <summary>
	/// For each child, sets the child's own renderer or, failing that, each grandchild's renderer;
	/// deeper renderers keep their material.
	/// </summary>
	private void DeepAssignMaterial(GameObject gO, Material m) {
		foreach(Transform child in gO.transform) {
			if(child.GetComponent<Renderer>()) {
				child.GetComponent<Renderer>().sharedMaterial = m;
			}
			else {
				foreach(Transform grandChild in child.transform) {
					if(grandChild.GetComponent<Renderer>()) {
						grandChild.GetComponent<Renderer>().sharedMaterial = m;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// The container overloads default onlyMe to true and do nothing when the container has no list
	/// for the type.
	/// </summary>
	public void Highlight (ParticleContainer container, string type) {
		Highlight (container, type, true);
	}
	
	public void Highlight (ParticleContainer container, ParticleFactory.ParticleEnum type) {
		Highlight (container, type, true);
	}
	public void Highlight (ParticleContainer container, string type, bool onlyMe) {
		if(container.particleObjects.ContainsKey(type)) {
			Highlight (container.particleObjects[type], onlyMe);
		}
	}
	
	public void Highlight (ParticleContainer container, ParticleFactory.ParticleEnum type, bool onlyMe) {
		if(container.particleObjectsEnum.ContainsKey(type)) {
			Highlight (container.particleObjectsEnum[type], onlyMe);
		}
	}
	
	/// <summary>
	/// Reused buffer for Highlight(ParticleEnum). Clearing it on each call leaves earlier
	/// highlights intact, because Highlight copies its elements into highlightedObjs instead of
	/// keeping the list.
	/// </summary>
	List<GameObject> allParticles = new List<GameObject>(100);
	
	public void Highlight (ParticleFactory.ParticleEnum type) {
		Highlight (type, true);
	}
	
	public void Highlight (MembraneObject type) {
		Highlight (type, true);
	}

	/// <summary>
	/// Gathers every particle of the type across all regions of spaceContainer, active or not.
	/// </summary>
	public void Highlight (ParticleFactory.ParticleEnum type, bool onlyMe) {
		allParticles.Clear ();
		for(int i = 0; i < spaceContainer.regions.Count; i++) {
			if(spaceContainer.regions [i].particlesEnum.ContainsKey (type)) {
				for(int j = 0; j < spaceContainer.regions [i].particlesEnum [type].Count; j++) {
					allParticles.Add (spaceContainer.regions [i].particlesEnum[type][j].gameObject);
				}
			}
		}
		Highlight (allParticles, onlyMe);
	}
	
	/// <summary>
	/// Matches transporters whose MembraneObject component has exactly the runtime type of the
	/// given object, so subclasses are excluded. Only the object's type matters, not the instance.
	/// </summary>
	public void Highlight (MembraneObject type, bool onlyMe) {
		List<GameObject> gs = new List<GameObject>();
		for(int i = 0; i < spaceContainer.membranes.Count; i++) {
			for(int j = 0; j < spaceContainer.membranes[i].transportersInPositions.Length; j++) {
				if(spaceContainer.membranes[i].transportersInPositions[j] != null && spaceContainer.membranes[i].transportersInPositions[j].GetComponent<MembraneObject>().GetType() == type.GetType()) {
					gs.Add(spaceContainer.membranes[i].transportersInPositions[j]);
				}
			}
		}
		Highlight(gs, onlyMe);
	}
	
	/// <summary>
	/// Matches transporter objects on one membrane by exact GameObject name.
	/// </summary>
	public void Highlight(string type, Membrane membrane, bool onlyMe) {
		if(membrane != null) {
			List<GameObject> gs = new List<GameObject>();
			foreach (GameObject trans in membrane.transportersInPositions) {
				if(trans != null && trans.name == type) {
					gs.Add(trans);
				}
			}
			Highlight(gs, onlyMe);
		}
	}
	
	public void Highlight (Membrane membrane) {
		Highlight (membrane, true);
	}
	
	/// <summary>
	/// Highlights every occupied slot of the membrane.
	/// </summary>
	public void Highlight(Membrane membrane, bool onlyMe) {
		if(membrane != null) {
			List<GameObject> gs = new List<GameObject>();
			foreach (GameObject trans in membrane.transportersInPositions) {
				if(trans != null) {
					gs.Add(trans);
				}
			}
			Highlight(gs, onlyMe);
		}
	}
	
	/// <summary>
	/// These wrappers start the fade as a separate coroutine and finish after one frame, so
	/// yielding on them does not wait for the fade; HighlightReset polls CheckResetFinished
	/// instead. The single-material forms fade at rate 2 unless a rate is given.
	/// </summary>
	private IEnumerator HighlightColor(List<Material> startMats, Color end) {
		foreach(Material mat in startMats) {
			StartCoroutine(HighlightColor(null, mat, end));
		}
		yield return null;
	}
	
	private IEnumerator HighlightColor(Material start, Color end) {
		StartCoroutine(HighlightColor(null, start, end, 2f));
		yield return null;
	}
	
	private IEnumerator HighlightColor(Material start, Color end, float mult) {
		StartCoroutine(HighlightColor(null, start, end, mult));
		yield return null;
	}

	private IEnumerator HighlightColor(List<GameObject> setList, Material start, Color end) {
		StartCoroutine(HighlightColor(setList, start, end, 2f));
		yield return null;
	}

	/// <summary>
	/// Sets only the main colour; unlike the fade, it leaves _RimColor unchanged.
	/// </summary>
	private void HighlightColorNow(Material Start, Color end) {
		Start.color = end;
	}
	
	/// <summary>
	/// Each frame moves the colour toward end by deltaTime × mult of the remaining gap, copying it
	/// into _RimColor when the shader has that property, until the red channels are within 0.05.
	/// With mult 2 and 0.02 s frames the gap shrinks 4% per frame, so red 0.2 to 1.0 takes about 68
	/// frames. Only red is measured, and deltaTime is scaled, so the fade waits at time scale 0.
	/// </summary>
	private IEnumerator HighlightColor(List<GameObject> setList, Material start, Color end, float mult) {
		float colorDist = Mathf.Abs(start.color.r - end.r);
		while(colorDist > 0.05) {
			start.color = Color.Lerp(start.color, end, Time.deltaTime * mult);
			if(start.HasProperty("_RimColor")) {
				start.SetColor("_RimColor", start.color);
			}
			colorDist = Mathf.Abs(start.color.r - end.r);
			yield return null;
		}
		// At the end, the colour snaps exactly to the target and the listed objects move onto the
		// matching master material. A target that is neither highlightColor nor dimColor gets no
		// snap.
		if(end == highlightColor) {
			start.color = highlightColor;
			if(setList != null) {
				foreach(GameObject g in setList) {
					if(g != null && masterHighlightDict.ContainsKey(GetMaterialToHighlight(g).name)) {
						AssignMaterial(g, masterHighlightDict[GetMaterialToHighlight(g).name]);
					}
				}
			}
		}
		else if(end == dimColor) {
			start.color = dimColor;
			if(setList != null) {
				foreach(GameObject g in setList) {
					if(g != null && masterDimDict.ContainsKey(GetMaterialToHighlight(g).name)) {
						AssignMaterial(g, masterDimDict[GetMaterialToHighlight(g).name]);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Started by name, so the string form of StopCoroutine can target it.
	/// </summary>
	public void resetHighlight () {
		StartCoroutine("HighlightReset");
	}
	
	/// <summary>
	/// Puts every master material and sim material back to highlightColor at once, including
	/// _RimColor, and moves each tracked object back onto its master by material name. An object
	/// whose material name has no master falls back to the "rimObjects_Mat" entry, which must be
	/// registered.
	/// </summary>
	public void resetHighlightNow () {
		foreach(Material mat in masterDimDict.Values) {
			mat.color = highlightColor;
			if(mat.HasProperty("_RimColor")) {
				mat.SetColor("_RimColor", highlightColor);
			}
		}
		
		foreach (GameObject toBeSet in highlightedObjs) {
			if(toBeSet == null) continue;
			if(masterDimDict.ContainsKey(GetMaterialToHighlight(toBeSet).name)) {
				AssignMaterial(toBeSet, masterDimDict[GetMaterialToHighlight(toBeSet).name]);
			}
			else {
				Debug.LogWarning ("Having to resetNow a particle in transit. Assuming rimObjects_Mat");
				AssignMaterial(toBeSet, masterDimDict["rimObjects_Mat"]);
			}
		}
		
		highlightedObjs.Clear();
		
		foreach(Material mat in simMaterials) {
			mat.color = highlightColor;
			if(mat.HasProperty("_RimColor")) {
				mat.SetColor("_RimColor", highlightColor);
			}
		}
	}
	
	/// <summary>
	/// Copies and clears the tracked list, fades every master back to highlightColor, and waits
	/// until all of them match it exactly, which the fade's final snap reaches. Objects not
	/// re-highlighted in the meantime are put back on the master named after the material of their
	/// own renderer, not their children's. Sim materials fade last.
	/// </summary>
	private IEnumerator HighlightReset () {
		List<GameObject> toReset = new List<GameObject>(highlightedObjs);
		highlightedObjs.Clear();
		foreach(Material mat in masterDimDict.Values) {
			StartCoroutine(HighlightColor(mat, highlightColor));
		}
		while(!CheckResetFinished()) {
			yield return null;
		}
		foreach (GameObject toBeSet in toReset) {
			if(!highlightedObjs.Contains(toBeSet)) toBeSet.GetComponent<Renderer>().sharedMaterial = masterDimDict[toBeSet.GetComponent<Renderer>().sharedMaterial.name];
		}
		foreach(Material mat in simMaterials) {
			StartCoroutine(HighlightColor(mat, highlightColor));
		}
	}
	
	/// <summary>
	/// Exact colour equality works because HighlightColor ends by assigning highlightColor itself.
	/// With no masters registered, it reports finished at once.
	/// </summary>
	private bool CheckResetFinished () {
		bool returnBool = true;
		foreach(Material mat in masterDimDict.Values) {
			if(mat.color != highlightColor) returnBool = false;
		}
		return returnBool;
	}

	/// <summary>
	/// Replaces any pending handler instead of adding one: Countdown(5, A) followed by Countdown(2,
	/// B) runs B after 2 s and clears it, so A never runs.
	/// </summary>
	public void Countdown (float secs, CountdownDelegate del) {
		CountdownEvent = del;
		StartCoroutine(Countdown(secs));
	}

	private IEnumerator Countdown(float secs) {
		yield return new WaitForSeconds(secs);
		if(CountdownEvent != null) {
			CountdownEvent();
			CountdownEvent = null;
		}
	}

	/// <summary>
	/// The result depends only on the current background. For SolutionCell and Dynamic it is the
	/// right container's charge minus the left container's; other backgrounds log an error and give
	/// 0.
	/// </summary>
	public static int GetMembranePotential (Membrane m) {
		//calculate membrane potential based on ion concentrations
		switch (currentBackground) {
		//if on the solution background, calculate simple dif between
		//the left and right containers
		case Backgrounds.SolutionCell:
			int temp = CalcMembranePotential(leftParticleContainer, rightParticleContainer);
			return temp;
		//if dynamic background, the the two membranes can be anywhere on the screen,
		//and simply based on the two left and right containters
		case Backgrounds.Dynamic:
			temp = CalcMembranePotential(leftParticleContainer, rightParticleContainer);
			return temp;
		default:
			Debug.LogError("Could not calculate membrane potential");
			return 0;
		}
	}
	
	/// <summary>
	/// Inside minus outside: an inside charge of 5 and an outside charge of -3 give 8. Callers pass
	/// the left container as outside and the right as inside.
	/// </summary>
	private static int CalcMembranePotential(ParticleContainer outside, ParticleContainer inside) {
		return inside.getCharge() - outside.getCharge();
	}
	
	/// <summary>
	/// Does nothing when show matches the last applied state. Otherwise it toggles the direct child
	/// named "particleHalo" on each particle in the left and right containers, and in the middle
	/// container for the three backgrounds that use it, then records the new state. The left and
	/// right containers must be set.
	/// </summary>
	public static void ShowCharges(bool show) {
		if(show != showCharges) {
			foreach(List<GameObject> objList in leftParticleContainer.particleObjects.Values) {
				foreach(GameObject obj in objList) {
					Transform h = obj.transform.FindChild("particleHalo");
					if(h != null) {
						h.gameObject.SetActive(show);
					}
				}
			}
			foreach(List<GameObject> objList in rightParticleContainer.particleObjects.Values) {
				foreach(GameObject obj in objList) {
					Transform h = obj.transform.FindChild("particleHalo");
					if(h != null) {
						h.gameObject.SetActive(show);
					}
				}
			}
			if(currentBackground == Backgrounds.CellSolutionCell || currentBackground == Backgrounds.SolutionCellSolution || currentBackground == Backgrounds.Sphere) {
				foreach(List<GameObject> objList in middleParticleContainer.particleObjects.Values) {
					foreach(GameObject obj in objList) {
						Transform h = obj.transform.FindChild("particleHalo");
						if(h != null) {
							h.gameObject.SetActive(show);
						}
					}
				}
			}
			showCharges = show;
		}
	}
	
	/// <summary>
	/// Gives the right count minus the left count for each type name. Five Na on the right and
	/// twelve on the left give -7, and a type found only on the left, with 4 particles, gives -4. A
	/// null membrane gives an empty map; otherwise the membrane is not read.
	/// </summary>
	public static Dictionary<string, int> GetConcentrationGradients(Membrane mem) {
		Dictionary<string, int> concGrads = new Dictionary<string, int>();
		if(mem != null) {
			foreach(string entry in rightParticleContainer.particles.Keys) {
				int insideCount = rightParticleContainer.getParticleCount(entry);
				int outsideCount = 0;
				if(leftParticleContainer.particles.ContainsKey(entry)) {
					outsideCount = leftParticleContainer.getParticleCount(entry);
				}
				concGrads.Add(entry, insideCount - outsideCount);
			}
			foreach(string entry in leftParticleContainer.particles.Keys) {
				if(!concGrads.ContainsKey(entry)) {
					concGrads.Add(entry, -leftParticleContainer.getParticleCount(entry));
				}
			}
		}
		
		return concGrads;
	}

	/// <summary>
	/// Same difference, but taken between the membrane's own inside and outside regions and keyed
	/// by enum.
	/// </summary>
	public static Dictionary<ParticleFactory.ParticleEnum, int> GetConcentrationGradientsEnum(Membrane mem, bool empty) {
		Dictionary<ParticleFactory.ParticleEnum, int> concGrads = new Dictionary<ParticleFactory.ParticleEnum, int>();
		if(mem != null) {
			foreach(ParticleFactory.ParticleEnum entry in mem.insideRegion.particlesEnum.Keys) {
				int insideCount = mem.insideRegion.getParticleCount(entry);
				int outsideCount = 0;
				if(mem.outsideRegion.particlesEnum.ContainsKey(entry)) {
					outsideCount = mem.outsideRegion.getParticleCount(entry);
				}
				concGrads.Add(entry, insideCount - outsideCount);
			}
			foreach(ParticleFactory.ParticleEnum entry in mem.outsideRegion.particlesEnum.Keys) {
				if(!concGrads.ContainsKey(entry)) {
					concGrads.Add(entry, -mem.outsideRegion.getParticleCount(entry));
				}
			}
		}
		
		return concGrads;
	}
	
	/// <summary>
	/// Enum form over the static right (inside) and left (outside) containers.
	/// </summary>
	public static Dictionary<ParticleFactory.ParticleEnum, int> GetConcentrationGradientsEnum(Membrane mem) {
		Dictionary<ParticleFactory.ParticleEnum, int> concGrads = new Dictionary<ParticleFactory.ParticleEnum, int>();
		if(mem != null) {
			foreach(ParticleFactory.ParticleEnum entry in rightParticleContainer.particlesEnum.Keys) {
				int insideCount = rightParticleContainer.getParticleCount(entry);
				int outsideCount = 0;
				if(leftParticleContainer.particlesEnum.ContainsKey(entry)) {
					outsideCount = leftParticleContainer.getParticleCount(entry);
				}
				concGrads.Add(entry, insideCount - outsideCount);
			}
			foreach(ParticleFactory.ParticleEnum entry in leftParticleContainer.particlesEnum.Keys) {
				if(!concGrads.ContainsKey(entry)) {
					concGrads.Add(entry, -leftParticleContainer.getParticleCount(entry));
				}
			}
		}
		
		return concGrads;
	}
	
	void OnOxygenExit(Particle p, GameObject pObject) {
		if(leftParticleContainer.particleObjects.ContainsKey(p.type)) {
			if(leftParticleContainer.particleObjects[p.type].Contains(pObject)) {
			}
		}
		else if(rightParticleContainer.particleObjects.ContainsKey(p.type)) {
			if(rightParticleContainer.particleObjects[p.type].Contains(pObject)) {
			}
		}
		else if(leftParticleContainer.particleObjectsEnum.ContainsKey(p.typeEnum)) {
			if(leftParticleContainer.particleObjectsEnum[p.typeEnum].Contains(pObject)) {
			}
		}
		else if(rightParticleContainer.particleObjectsEnum.ContainsKey(p.typeEnum)) {
			if(rightParticleContainer.particleObjectsEnum[p.typeEnum].Contains(pObject)) {
			}
		}
		else {
			Debug.LogError ("Uhoh can't transfer permeable particle. It doesn't exist in either container.");
		}
	}
	
	
	public delegate void ContainerEvent(ParticleContainer pc, Particle particle, GameObject particleHandler);
	public event ContainerEvent LeftContainerEvent;
	public event ContainerEvent RightContainerEvent;
	
	/// <summary>
	/// Forwards a container's event to the left or right subscribers, depending on which static
	/// container raised it; other containers reach neither.
	/// </summary>
	void OnContainerEvent(ParticleContainer pc, Particle particle, GameObject particleHandler) {
		if(LeftContainerEvent != null && pc == leftParticleContainer) {
			LeftContainerEvent(pc, particle, particleHandler);
		}
		if(RightContainerEvent != null && pc == rightParticleContainer) {
			RightContainerEvent(pc, particle, particleHandler);
		}
	}

	public delegate void TransporterDelegate(Transporter trans);
	public delegate void STTransporterDelegate(STTransporter trans);
	public event TransporterDelegate TransportEvent;
	public event TransporterDelegate EndTransportEvent;
	public event TransporterDelegate StartTransportEvent;
	public event STTransporterDelegate STEndTransportEvent;

	public delegate void TransporterBindDelegate(Transporter trans, GameObject objBound);
	public event TransporterBindDelegate BindATPEvent;
	public event TransporterBindDelegate BindLigandEvent;

	/// <summary>
	/// Each relay checks for subscribers first, because raising an event that has none throws.
	/// </summary>
	void OnTransportEvent(Transporter trans) {
		if(TransportEvent != null) {
			TransportEvent(trans);
		}
	}

	void OnStartTransportEvent(Transporter trans) {
		if(StartTransportEvent != null) {
			StartTransportEvent(trans);
		}
	}

	void OnEndTransportEvent(Transporter trans) {
		if(EndTransportEvent != null) {
			EndTransportEvent(trans);
		}
	}

	/// <summary>
	/// The STTransporter overload routes to STEndTransportEvent instead of EndTransportEvent.
	/// </summary>
	void OnEndTransportEvent(STTransporter trans) {
		if(STEndTransportEvent != null) {
			STEndTransportEvent(trans);
		}
	}

	void OnTransportAtpBind(Transporter trans, GameObject objBound) {
		if(BindATPEvent != null) {
			BindATPEvent(trans, objBound);
		}
	}

	void OnTransportLigandBind(Transporter trans, GameObject objBound) {
		if(BindLigandEvent != null) {
			BindLigandEvent(trans, objBound);
		}
	}

	/// <summary>
	/// Each call adds another subscription, so attaching twice forwards every event twice;
	/// RemoveContainerEvents removes one.
	/// </summary>
	void AttachContainerEvents(ParticleContainer pc) {
		pc.ParticleContainerEvent += OnContainerEvent;
	}

	void RemoveContainerEvents(ParticleContainer pc) {
		pc.ParticleContainerEvent -= OnContainerEvent;
	}

	/// <summary>
	/// Each constructor fills one of name, type or transType and leaves the other two at their
	/// defaults. Region here is the nested Left/Center/Right enum, not the scene region class.
	/// </summary>
	public class SimulationRequirement {
		public ParticleFactory.ParticleEnum type;
		public STTransporter transType;
		public string name;
		public int count;
		public Region region;
		public int memPos;

		public SimulationRequirement(string s, int c, Region r, int membranePos = 0) {
			name = s;
			count = c;
			region = r;
			memPos = membranePos;
		}
		public SimulationRequirement(ParticleFactory.ParticleEnum type, int c, Region r, int membranePos = 0) {
			this.type = type;
			count = c;
			region = r;
			memPos = membranePos;
		}
		public SimulationRequirement(STTransporter type, int c, Region r, int membranePos = 0) {
			transType = type;
			count = c;
			region = r;
			memPos = membranePos;
		}
	}

	/// <summary>
	/// Snapshot of requirements, voltage range and points, and equilibrium-potential curves per
	/// particle type.
	/// </summary>
	public class Simulation {
		public List<SimulationRequirement> requirements;
		
		public List<VoltageTracker.VoltagePoint> voltPoints;
		public int anionCount;
		public int cationCount;
		public float leastNegativeVoltage;
		public float mostNegativeVoltage;

		public Dictionary<ParticleFactory.ParticleEnum, List<EqPotTracker.EqPotPoint>> eqPotentials = new Dictionary<ParticleFactory.ParticleEnum, List<EqPotTracker.EqPotPoint>>();

		/// <summary>
		/// eqPotentials is initialised where it is declared; the other two lists are created here.
		/// </summary>
		public Simulation() {
			requirements = new List<SimulationRequirement>();
			voltPoints = new List<VoltageTracker.VoltagePoint>();
		}

		public void addRequirement(SimulationRequirement req) {
			requirements.Add(req);
		}
		
		public void setVoltageRange(int _anionCount, int _cationCount, float _leastNegativeVoltage, float _mostNegativeVoltage) {
			anionCount = _anionCount;
			cationCount = _cationCount;
			leastNegativeVoltage = _leastNegativeVoltage;
			mostNegativeVoltage = _mostNegativeVoltage;
		}
		
		public void setVoltagePoint(int charge, float voltage) {
			voltPoints.Add(new VoltageTracker.VoltagePoint(charge, voltage));
		}
		
		/// <summary>
		/// Copies each list, so later changes to the caller's lists do not alter the snapshot.
		/// Dictionary.Add throws if the same type is set a second time.
		/// </summary>
		public Dictionary<ParticleFactory.ParticleEnum, List<EqPotTracker.EqPotPoint>> EqPotentials { set {
				foreach(KeyValuePair<ParticleFactory.ParticleEnum, List<EqPotTracker.EqPotPoint>> entry in value) {
					List<EqPotTracker.EqPotPoint> list = new List<EqPotTracker.EqPotPoint>();
					foreach(EqPotTracker.EqPotPoint point in entry.Value) {
						list.Add(point);
					}
					
					eqPotentials.Add(entry.Key, list);
				}
			}
		}
	}
	
	
	/// <summary>
	/// Hides the top-level Region class inside SimulationManager, which is why Spawn and CoSpawn
	/// write global::Region.
	/// </summary>
	public enum Region { Left, Center, Right }; 
	public enum ContainerPositions { left, middle, right };
}
