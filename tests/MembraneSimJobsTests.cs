extern alias StartProgram;
using System;
using System.IO;
using System.Reflection;
using CyleTia.Sim;
using UnityEngine;
using Xunit;
using static Tests.ProgramRun;
using P = ParticleFactory.ParticleEnum;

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

		static SpaceContainer space { get { return SimulationManager.spaceContainer; } }

		static T slot<T>(int membrane, int position) where T : Component
		{
			GameObject go = space.membranes[membrane].transportersInPositions[position];
			return go == null ? null : go.GetComponent<T>();
		}

		static int count(int region, P type)
		{
			return space.regions[region].getParticleCount(type);
		}

		/// <summary>An ion put into a region at a place, as the manager's spawning puts one.</summary>
		static STMolecule place(P type, int region, Vector3 at)
		{
			STMolecule m = ParticleFactory.make(type);
			m.transform.parent = SimulationManager.poolParent;
			m.transform.position = at;
			space.regions[region].addParticle(m);
			return m;
		}

		[Fact]
		public void EachSceneBuilderMakesItsMembranesRegionsTransportersAndIons()
		{
			SimulationManager sim = startSim();

			sim.LoadSTScene();
			Assert.Equal(0, space.membranes[0].charge);
			EngineHost.Step(50);
			Assert.True(sim.STSceneLoaded);
			Assert.Equal(4, space.membranes.Count);
			Assert.Equal(2, space.vesicles.Count);
			Assert.Equal(5, space.regions.Count);
			Assert.NotNull(slot<STKVGChannel>(0, 0));
			Assert.NotNull(slot<STCaVGChannel>(0, 1));
			Assert.NotNull(slot<STCaATPase>(0, 9));
			Assert.NotNull(slot<tSnare>(0, 6));
			Assert.NotNull(slot<STNaLigandChannel>(1, 11));
			Assert.NotNull(slot<AchEsterase>(1, 12));
			Assert.NotNull(slot<vSnare>(2, 0));
			Assert.Equal(new[] { 13, 66, 20, 5, 5, 5 }, new[] { count(0, P.Ca), count(0, P.Na), count(1, P.K), count(1, P.ATP), count(3, P.Ach), count(4, P.Ach) });
			// inside less outside: 20 K against 13 Ca and 66 Na
			Assert.Equal(20 - 13 * 2 - 66, space.membranes[0].charge);
			Assert.Equal(-13 * 2 - 66, space.membranes[1].charge);

			sim.LoadSTScene_PostFusion();
			EngineHost.Step(50);
			Assert.True(sim.STSceneLoaded_PostFusion);
			Assert.False(sim.STSceneLoaded);
			Assert.NotNull(slot<STCaVGChannel>(1, 1));
			Assert.Equal(new[] { 8, 10, 0 }, new[] { count(0, P.Ca), count(1, P.Ca), count(3, P.Ach) });

			sim.LoadSTScene_NeuronStim();
			EngineHost.Step(50);
			Assert.True(sim.STSceneLoaded_StimNeuron);
			Assert.NotNull(slot<STNaVGChannel>(1, 1));
			Assert.Equal(new[] { 5, 5 }, new[] { count(3, P.Ach), count(4, P.Ach) });

			sim.LoadGabaScene();
			EngineHost.Step(50);
			Assert.True(sim.GabaSceneLoaded);
			Assert.NotNull(slot<STNaVGChannel>(0, 1));
			Assert.NotNull(slot<STClLigandChannel>(1, 4));
			Assert.Equal(new[] { 9, 75, 10, 5 }, new[] { count(0, P.Cl), count(0, P.Na), count(1, P.K), count(3, P.GABA) });
			Assert.Equal(10 - (13 * 2 + 75 - 9), space.membranes[0].charge);

			sim.LoadTester();
			EngineHost.Step(2);
			Assert.Equal(4, space.membranes.Count);
			Assert.Null(slot<STTransporter>(0, 1));
			Assert.Equal(0, space.membranes[0].charge);
		}

		[Fact]
		public void ChannelsOpenByTheirRulesAndThePumpMovesCalciumAcross()
		{
			SimulationManager sim = startSim();
			sim.LoadSTScene();
			EngineHost.Step(50);

			// voltage-gated: shut at -72, open once potassium raises the inside above -40
			STCaVGChannel ca = slot<STCaVGChannel>(0, 1);
			Assert.False(ca.open);
			for (int i = 0; i < 40; i++)
				place(P.K, 1, space.regions[1].spawnPoints[0]);
			EngineHost.Step(3);
			Assert.Equal(-32, space.membranes[0].charge);
			Assert.True(ca.voltageGateOpen);
			Assert.True(ca.open);

			// ligand-gated: two Ach bind and open it, once the page lets it take ligands (and keeps
			// the esterases from taking the Ach first; each held at its site until it binds, as it drifts)
			STNaLigandChannel ach = slot<STNaLigandChannel>(1, 11);
			space.DisableAllAchEst(space.membranes[1]);
			ach.pullLigands = true;
			int binds = 0;
			ach.BindLigandEvent += (t, bound) => binds++;
			STMolecule[] achs = { place(P.Ach, 0, ach.ligandDetectors[0].position), place(P.Ach, 0, ach.ligandDetectors[1].position) };
			for (int i = 0; i < 10 && ach.openSlots > 0; i++)
			{
				for (int j = 0; j < achs.Length; j++)
					achs[j].transform.position = ach.ligandDetectors[j].position;
				EngineHost.Step();
			}
			EngineHost.Step(5);
			Assert.Equal(2, binds);
			Assert.True(ach.open);
			// the open channel passes sodium from the cleft into the cell below
			int passes = 0;
			ach.EndTransportEvent += t => passes++;
			place(P.Na, 0, ach.soluteDetectors[0].position);
			EngineHost.Step(40);
			Assert.True(passes >= 1);
			Assert.Same(space.regions[2], space.membranes[1].insideRegion);
			Assert.True(count(2, P.Na) >= 1);

			// a toxin in its site keeps another shut though its ligands bind (the toxin held at the
			// site until it binds, as it drifts)
			STNaLigandChannel blocked = slot<STNaLigandChannel>(1, 13);
			STMolecule dtc = place(P.DTC, 0, blocked.toxinDetectors[0].position);
			for (int i = 0; i < 10 && !blocked.blocked; i++)
			{
				dtc.transform.position = blocked.toxinDetectors[0].position;
				EngineHost.Step();
			}
			Assert.True(blocked.blocked);
			blocked.pullLigands = true;
			STMolecule[] ligands = { place(P.Ach, 0, blocked.ligandDetectors[0].position), place(P.Ach, 0, blocked.ligandDetectors[1].position) };
			for (int i = 0; i < 10 && blocked.openSlots > 0; i++)
			{
				for (int j = 0; j < ligands.Length; j++)
					ligands[j].transform.position = blocked.ligandDetectors[j].position;
				EngineHost.Step();
			}
			EngineHost.Step(5);
			Assert.Equal(0, blocked.openSlots);
			Assert.False(blocked.open);

			// the pump binds ATP and an inside calcium, and its pass carries the calcium out
			STCaATPase pump = slot<STCaATPase>(0, 9);
			int started = 0, ended = 0;
			pump.StartTransportEvent += t => started++;
			pump.EndTransportEvent += t => ended++;
			STMolecule atp = place(P.ATP, 1, pump.ATPDetectors[0].position);
			for (int i = 0; i < 10 && pump.ATPOpenSlots > 0; i++)
			{
				atp.transform.position = pump.ATPDetectors[0].position;
				EngineHost.Step();
			}
			Assert.Equal(0, pump.ATPOpenSlots);
			// (held at its site until the pump takes it: another inside calcium may come first)
			STMolecule calcium = place(P.Ca, 1, pump.soluteDetectors[0].position);
			for (int i = 0; i < 150 && Array.IndexOf(pump.bondedSoluteLefts, calcium) < 0; i++)
			{
				calcium.transform.position = pump.soluteDetectors[0].position;
				EngineHost.Step();
			}
			// (looked at as it arrives: the open calcium channel above may let it back in later)
			for (int i = 0; i < 100 && calcium.myRegion != space.regions[0]; i++)
				EngineHost.Step();
			Assert.Same(space.regions[0], calcium.myRegion);
			Assert.False(space.regions[1].ContainsParticle(calcium));
			for (int i = 0; i < 50 && ended == 0; i++)
				EngineHost.Step();
			Assert.True(started >= 1 && ended >= 1);
		}

		[Fact]
		public void AVesicleMovesToTheMembraneFusesThroughItsSnaresAndItsContentsJoinTheCleft()
		{
			SimulationManager sim = startSim();
			sim.LoadSTScene();
			EngineHost.Step(50);
			Vesicle vesicle = space.vesicles[0];
			Region lumen = vesicle.outsideRegion;
			Assert.Same(space.regions[3], lumen);
			bool fused = false;
			vesicle.OnFuseEvent += () => fused = true;

			vesicle.MoveToMembrane();
			space.EnableAllSnares();
			float far = Vector3.Distance(vesicle.transform.position, vesicle.tSNARE_A.position);

			// once there, calcium at both v-SNAREs (held there until they bind, as ions drift) fuses
			// it; its Ach then counts in the cleft only (the esterases kept from taking them)
			space.DisableAllAchEst(space.membranes[1]);
			space.DisablePullOnAllCaATPaseOnMembrane(space.membranes[0]);
			STMolecule[] calcium = { place(P.Ca, 1, Vector3.zero), place(P.Ca, 1, Vector3.zero) };
			for (int i = 0; i < 250 && !(vesicle.vSNARE_AComp.hasBind && vesicle.vSNARE_BComp.hasBind); i++)
			{
				int free = 0;
				foreach (vSnare snare in new[] { vesicle.vSNARE_AComp, vesicle.vSNARE_BComp })
				{
					while (free < 2 && calcium[free].transform.parent != SimulationManager.poolParent)
						free++;
					if (!snare.hasBind && free < 2)
						calcium[free++].transform.position = snare.soluteDetectors[0].position;
				}
				EngineHost.Step();
			}
			Assert.True(Vector3.Distance(vesicle.transform.position, vesicle.tSNARE_A.position) < far / 3);
			// turned on the way so that its v-SNAREs face the t-SNAREs
			Assert.True(Vector3.Distance(vesicle.vSNARE_A.position, vesicle.tSNARE_A.position) < Vector3.Distance(vesicle.transform.position, vesicle.tSNARE_A.position));
			Assert.True(WaitFor(() => count(0, P.Ach) == 5, 30));
			Assert.True(fused);
			Assert.True(vesicle.vSNARE_AComp.hasBind && vesicle.vSNARE_BComp.hasBind);
			Assert.Equal(0, lumen.getParticleCount(P.Ach));
			Assert.Same(space.regions[0], space.regions[0].particlesEnum[P.Ach][0].myRegion);
		}

		[Fact]
		public void HudLinesHighlightPauseTimeScaleAndRespawnFollowTheSimulation()
		{
			SimulationManager sim = startSim();
			sim.LoadSTScene();
			EngineHost.Step(50);

			sim.StartSimulation();
			EngineHost.Step(2);
			Assert.True(sim.GetSimulationRunning());
			sim.StopSimulation();
			EngineHost.Step(1);
			Assert.Equal(0, HudLines.singleton.GetComponent<MeshFilter>().mesh.vertexCount);

			// the calcium stay bright while the sodium, highlighted before, dim; the reset gives the
			// calcium their own material back
			GameObject caIon = space.regions[0].particlesEnum[P.Ca][0].gameObject;
			GameObject naIon = space.regions[0].particlesEnum[P.Na][0].gameObject;
			Material ca = caIon.GetComponent<Renderer>().sharedMaterial;
			sim.Highlight(P.Na, true);
			EngineHost.Step(2);
			sim.Highlight(P.Ca, true);
			EngineHost.Step(60);
			Assert.NotSame(ca, caIon.GetComponent<Renderer>().sharedMaterial);
			Assert.Equal(sim.highlightColor, caIon.GetComponent<Renderer>().sharedMaterial.color);
			Assert.Equal(sim.dimColor, naIon.GetComponent<Renderer>().sharedMaterial.color);
			sim.resetHighlight();
			EngineHost.Step(60);
			Assert.Same(ca, caIon.GetComponent<Renderer>().sharedMaterial);
			Assert.Equal(sim.highlightColor, ca.color);

			// pause stops time and the ions; the time scale eases back after a zoom-out
			STMolecule ion = space.regions[0].particlesEnum[P.Na][1];
			sim.Pause();
			EngineHost.Step(1);
			Assert.Equal(0f, Time.timeScale);
			Vector3 at = ion.transform.position;
			EngineHost.Step(5);
			Assert.Equal(at, ion.transform.position);
			sim.UnPause();
			EngineHost.Step(1);
			Assert.Equal(1f, Time.timeScale);
			sim.SetTimeScale(0.25f);
			EngineHost.Step(2);
			Assert.Equal(0.25f, Time.timeScale);
			sim.TransportZoomOut();
			EngineHost.Step(15);
			Assert.Equal(1f, Time.timeScale);

			// respawn puts an ion back about its region's first spawn point
			ion.transform.position = new Vector3(30f, 30f, 0f);
			sim.Respawn(ion);
			Assert.True(Vector3.Distance(space.regions[0].spawnPoints[0], ion.transform.position) < 2f);
		}

		[Fact]
		public void SteeringKeepsMoleculesOutOfTheMembranesAndInsideTheirBounds()
		{
			SimulationManager sim = startSim();
			sim.LoadGabaScene();
			EngineHost.Step(100);
			int checkedIons = 0;
			for (int r = 0; r < 3; r++)
			{
				foreach (var list in space.regions[r].particlesEnum.Values)
				{
					foreach (STMolecule m in list)
					{
						Vector3 p = m.transform.position;
						Assert.InRange(p.x, -16f, 16f);
						Assert.InRange(p.y, -16f, 16f);
						for (int i = 0; i < 2; i++)
						{
							Membrane mem = space.membranes[i];
							int side = AdvancedMath.isPointOnAboveBelowLine(p, mem.coEffs) * (mem.flipInsideNormal ? -1 : 1);
							if (m.myRegion == mem.insideRegion)
								Assert.True(side >= 0, m.type + " at " + p + " is outside membrane " + i);
							else if (m.myRegion == mem.outsideRegion)
								Assert.True(side <= 0, m.type + " at " + p + " is inside membrane " + i);
						}
						checkedIons++;
					}
				}
			}
			Assert.True(checkedIons > 100);
		}

		[Fact]
		public void AnIonBouncingOffOneBoundMovesOnceAlongTheOtherAxes()
		{
			Time.timeScale = 1f;
			GameObject ion = new GameObject("ion");
			ion.transform.position = new Vector3(-15.999f, 0f, 0f);
			Behaviors.Steering.SteeringBehaviors steering = new Behaviors.Steering.SteeringBehaviors(ion);
			steering.DefineBounds(new Vector3(-16f, -16f, -2f), new Vector3(16f, 16f, 2f));
			steering.useBounds = true;
			steering.XY2D = true;
			steering.velocity = new Vector3(-1f, 1f, 0f);
			steering.SeekVelocityOn();
			steering.Update();
			Assert.True(steering.velocity.x > 0f && steering.velocity.y > 0f);
			Assert.Equal(steering.velocity.y, steering.position.y, 5);
		}
	}
}
