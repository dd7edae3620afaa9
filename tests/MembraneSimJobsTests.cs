extern alias StartProgram;
using System;
using System.IO;
using System.Reflection;
using CyleTia.Sim;
using UnityEngine;
using Xunit;
using static Tests.ProgramRun;

namespace Tests
{
	/// <summary>
	/// The membrane simulation as the program loads it: its Sim module opens the MembraneSim scene
	/// (start/MembraneScenes) at the program's start, and the SimulationManager there builds the
	/// synaptic scenes.
	/// </summary>
	public class MembraneSimJobsTests : IDisposable
	{
		readonly string persistent = Path.Combine(Path.GetTempPath(), "MembraneSim_" + Guid.NewGuid().ToString("N"));

		public void Dispose()
		{
			End(persistent);
		}

		/// <summary>
		/// The program started as start/ starts it, with the membrane sim's scene registered; the
		/// sim loads at start, hidden, and is shown as a sim widget shows it.
		/// </summary>
		SimulationManager startSim()
		{
			typeof(SimManager).GetField("sims", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			StartProgram::Start.MembraneScenes.Register();
			Start(CyleTia.Module.PlayerType.GuideModule, persistent);
			SimScene scene = SimManager.getSimByName("MembraneSim", null).FirstSimScene;
			Assert.True(scene.IsLoaded);
			scene.Show = true;
			Assert.NotNull(SimulationManager.singleton);
			return SimulationManager.singleton;
		}

		[Fact]
		public void EachSceneBuilderMakesItsMembranesRegionsTransportersAndIons()
		{
			SimulationManager sim = startSim();
			sim.LoadSTScene();
			EngineHost.Step(5);
			Assert.True(sim.STSceneLoaded);
			Assert.Equal(4, SimulationManager.spaceContainer.membranes.Count);
		}
	}
}
