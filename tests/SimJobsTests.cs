extern alias StartProgram;
using System;
using System.IO;
using System.Reflection;
using Castle;
using Castle.Units;
using CyleTia;
using CyleTia.Case;
using CyleTia.Sim;
using CyleTia.Widgets;
using Page = CyleTia.Page;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Tests.ProgramRun;

namespace Tests
{
	/// <summary>
	/// The CellSim module (scene CellScene, built by start/'s SimScenes) on the case's "Sim" pages,
	/// started as start/ starts the program.
	/// </summary>
	public class SimJobsTests : IDisposable
	{
		readonly string persistent = Path.Combine(Path.GetTempPath(), "SimJobs_" + Guid.NewGuid().ToString("N"));

		public void Dispose()
		{
			End(persistent);
		}

		/// <summary>
		/// Starts the program with start/'s scenes, signs in to the case and has its controller open
		/// a page, as a case:// link does.
		/// </summary>
		Page openCasePage(string uid, string name)
		{
			StartProgram::Start.SimScenes.register();
			StartCase(persistent);
			Assert.True(WaitFor(() => CaseStudyController.inst.Count > 0 && Find("CaseStudy/ContentPane/PageGroup.Meet the patient") != null));
			return OpenCasePage(uid, name);
		}

		static Sim cellSim()
		{
			return SimManager.Sims.Find(s => s.Name == "CellSim");
		}

		static bool inState(SimScene scene, string state)
		{
			return scene.CurrentSimState != null && scene.CurrentSimState.Name == state;
		}

		/// <summary>
		/// A click on a scene object where the scene's camera shows it.
		/// </summary>
		static void clickOn(SimScene scene, GameObject go)
		{
			Vector3 p = scene.SimCamera.WorldToScreenPoint(go.transform.position);
			ClickAt(new Vector2i((int)p.x, Screen.height - (int)p.y));
		}

		[Fact]
		public void TheSimPageShowsTheSimLoadedAtLaunchInItsStatesAndItsStateRoundTripsThroughTheWriters()
		{
			Page page = openCasePage("sim-cell", "Cell sim");
			Sim sim = cellSim();
			SimScene scene = sim.FirstSimScene;
			SimWidget widget = page.getWidgetByName<SimWidget>("CellSimWidget");
			Assert.Same(sim, widget.Sim);
			Assert.True(WaitFor(() => inState(scene, "Overview")));

			// The page shows the scene CyviNia.loadScenes opened at launch, in its first state.
			Assert.True(SceneManager.GetSceneByName("CellScene").isLoaded);
			Assert.True(scene.TopGameObject.activeSelf);
			Assert.Same(scene.SimCamera, ((cuiCameraWindow)widget.TopWindow).Camera);
			GameObject membrane = scene.findGameObjectInSimScene("Membrane");
			GameObject nucleus = scene.findGameObjectInSimScene("Nucleus");
			GameObject mitochondrion = scene.findGameObjectInSimScene("Mitochondrion");
			Assert.Equal("CellPlain", nucleus.GetComponent<Renderer>().material.name);
			Assert.True(mitochondrion.GetComponent<Renderer>().enabled);
			Assert.Equal("case://next", membrane.GetComponent<SimClickable>().Message);
			Assert.Equal(Vector3.one, nucleus.transform.localScale);
			Assert.Equal(scene.findGameObjectInSimScene("Locator_Overview").transform.position, scene.SimCamera.transform.position);
			Assert.False(scene.findGameObjectInSimScene("Locator_Overview").GetComponent<Camera>().enabled);
			Assert.NotNull(scene.AnimationController);

			// Its clickables send their messages to the glossary and the guide.
			clickOn(scene, nucleus);
			Assert.True(WaitFor(() => PageIn("Glossary/LeftScrollingWindow") == "Synapse"));
			Click("Glossary/CloseButton");
			Assert.True(WaitFor(() => !Shows("Glossary")));
			clickOn(scene, mitochondrion);
			Assert.True(WaitFor(() => PageIn("Guide/ContentPane/ManualContentParent") == "Links"));
			Click("Guide/ContentPane/ManualContentParent/PageGroup.Links/Page/GuideCloseLink");
			Assert.True(WaitFor(() => !Shows("Guide")));
			Assert.Null(membrane.GetComponent<SimClickable>());

			// Play runs Overview's animation, then the next state; a state event loads its state.
			Click("CaseStudy/ContentPane/PageGroup.Cell sim/Page/PlayButton");
			Assert.Equal(cuiAnimatedTexturedWindow.AnimationState.PLAYING, widget.State);
			Assert.True(WaitFor(() => inState(scene, "Divide")));
			Assert.Equal("Divide", scene.CurrentStateName);
			Assert.False(mitochondrion.GetComponent<Renderer>().enabled);
			Assert.Equal("CellHighlight", nucleus.GetComponent<Renderer>().material.name);
			Assert.Equal(new Vector3(2f, 2f, 2f), nucleus.transform.localScale);
			Assert.Equal(scene.findGameObjectInSimScene("Locator_Nucleus").transform.position, scene.SimCamera.transform.position);
			Assert.Equal(40f, scene.SimCamera.fieldOfView);
			Click("CaseStudy/ContentPane/PageGroup.Cell sim/Page/OverviewButton");
			Assert.True(WaitFor(() => inState(scene, "Overview")));
			Assert.NotNull(membrane.GetComponent<SimClickable>());

			// A state generated from the scene and saved, and its transforms written, read back.
			string dir = Path.Combine(persistent, "authoring") + "/";
			sim.PathToModuleResources = dir;
			SimState authored = new SimState();
			authored.PathToGameObjectStateFile = "Sims/Authored_State.xml";
			authored.Generate(scene.TopGameObject);
			GameObjectState nucleusState = authored.TopGameObjectState.GameObjectList.Find(s => s.gameObjectName == "Nucleus");
			nucleusState.MaterialName = "CellHighlight";
			nucleusState.Clickable = true;
			nucleusState.Message = "glossary://synapse";
			authored.TopGameObjectState.GameObjectList.Find(s => s.gameObjectName == "Mitochondrion").RendererEnabled = false;
			authored.Save(scene);
			nucleus.transform.localScale = new Vector3(3f, 3f, 3f);
			new ComponentWriter_XML().saveToPath(scene.TopGameObject.transform, dir + "Authored_TransformState.xml");
			nucleus.transform.localScale = Vector3.one;

			scene.applyGameObjectState(GameObjectReader_Stream.read(dir + "Sims/Authored_State.txt"));
			ComponentReader_XML reader = new ComponentReader_XML();
			reader.loadFromPath(dir + "Authored_TransformState.xml");
			scene.applyTransformState(reader.getTopWindowDataType());
			Assert.Equal("CellHighlight", nucleus.GetComponent<Renderer>().material.name);
			Assert.Equal("glossary://synapse", nucleus.GetComponent<SimClickable>().Message);
			Assert.Null(membrane.GetComponent<SimClickable>());
			Assert.False(mitochondrion.GetComponent<Renderer>().enabled);
			Assert.True(membrane.GetComponent<Renderer>().enabled);
			Assert.Equal(new Vector3(3f, 3f, 3f), nucleus.transform.localScale);
			Assert.Equal(new Vector3(3f, 0f, 0f), mitochondrion.transform.position);
		}

		[Fact]
		public void TheSimViewPageOpensTheSimAsAModuleViewAndLeavingItForAPageWithAMissingSimUnloadsIt()
		{
			Page page = openCasePage("sim-view", "Cell sim view");
			Sim sim = cellSim();
			SimScene scene = sim.FirstSimScene;
			SimViewWidget widget = page.getWidgetByName<SimViewWidget>("CellSimView");
			cuiCameraWindow uxCamera = sim.SimUXs[0].TopWindow as cuiCameraWindow;
			Assert.True(WaitFor(() => inState(scene, "Overview") && uxCamera.Camera != null));

			// SimController shows its SimpleSimView in the widget, with the SimUX's camera window.
			Assert.Same(sim, widget.simController.CurrentSim);
			Assert.Same(widget.TopWindow, SimController.simView.TopWindow.Parent);
			Assert.Same(SimController.simView.TopWindow, uxCamera.Parent);
			Assert.True(uxCamera.WindowShow);
			Assert.Same(scene.SimCamera, uxCamera.Camera);

			// The membrane's case://next goes on to a page whose sim does not exist; the sim
			// nothing needs any more is unloaded with its objects.
			GameObject top = scene.TopGameObject;
			int unloaded = 0;
			Action<Scene> count = s => unloaded += s.name == "CellScene" ? 1 : 0;
			SceneManager.sceneUnloaded += count;
			try
			{
				clickOn(scene, scene.findGameObjectInSimScene("Membrane"));
				Assert.True(WaitFor(() => Shows("CaseStudy/ContentPane/PageGroup.Missing sim")));
				Assert.True(WaitFor(() => unloaded == 1));
			}
			finally
			{
				SceneManager.sceneUnloaded -= count;
			}
			Assert.True(top == null);
			Assert.False(scene.IsLoaded);
			Assert.False(SceneManager.GetSceneByName("CellScene").isLoaded);
			iPage missing;
			Assert.True(CaseStudyController.inst[CaseStudyController.inst.Count - 1].CaseStudy.tryGetPageByUID("sim-missing", out missing));
			Assert.Null(((PageRef)missing).PageValue.getWidgetByName<SimWidget>("MissingSimWidget").Sim);

			// Back on the view page, its controller opens the sim again in its one view.
			Click("CaseStudy/PrevButton");
			Assert.True(WaitFor(() => Shows("CaseStudy/ContentPane/PageGroup.Cell sim view") && inState(scene, "Overview")));
			Assert.Single(widget.TopWindow.SubWindows);
			Assert.Same(scene.SimCamera, uxCamera.Camera);
		}
	}
}
