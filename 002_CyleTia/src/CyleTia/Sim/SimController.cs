/*
 * Hosts a simulation inside a window manager and keeps one view shared by all controllers. load
 * builds the view, puts its top window at index 0 of the manager's top window, then hides it
 * through close, so open must come next to show it. open starts gotoSim coroutines for the sim and
 * then one UX. For a sim, gotoSim opens every scene and subscribes assignCameraGameObject, which
 * hands each loaded scene's camera to the UX at the same index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Castle;
using Castle.Generics;
using Castle.Utilities;

namespace CyleTia.Sim
{
    public class SimController : ModuleController
    {
        /// <summary>
        /// Each constructed controller is added here, and Dispose removes it again.
        /// </summary>
        public static List<SimController> inst = new List<SimController>();

        public Sim CurrentSim = null;

        /// <summary>
        /// Static, so disposing any controller clears the view for all of them.
        /// </summary>
        public static SimView simView = null;

        public SimController(Sim sim, cuiWindowManagerMulti_Unity3DOrtho mgr)
            : base(mgr)
        {
            CurrentSim = sim;
            inst.Add(this);
        }
        public override void load()
        {
            Debug.Log("Loaded: " + CurrentSim.ToString());

            
            simView = new SimpleSimView();
            simView.Sim = CurrentSim;

            ((cuiWindowManager_Unity)mgr).getTopWindow().insertSubWindowAt(simView.TopWindow, 0);

            send_OnLoad();
            // Calling close right after load leaves the view hidden until open is called.
            close();
        }
        public override void Dispose()
        {
            simView.TopWindow.Parent = null;
            simView.Dispose();
            simView = null;
            CurrentSim.Dispose();
            CurrentSim = null;
            inst.Remove(this);
            send_OnDispose();
        }
        public override void open()
        {
            simView.TopWindow.Show = true;

            // With no UXs, open starts no coroutine, so no scene is opened.
            if (CurrentSim.SimUXs.Count > 0)
            {
                SimUX ux;
                if (CurrentSim.tryGetSimUXByUID(CurrentSim.CurrentSimUX, out ux))
                {
                    // If the stored UX UID is not found, the first UX is used instead.
                    CoroutineManager.get().startCoroutine(gotoSim, CurrentSim);
                    CoroutineManager.get().startCoroutine(gotoSim, ux);
                }
                else
                {
                    Debug.Log("Coudn't find Sim.Sim UID to load on start. Loading first Sim.");
                    CoroutineManager.get().startCoroutine(gotoSim, CurrentSim);
                    CoroutineManager.get().startCoroutine(gotoSim, CurrentSim.SimUXs[0]);
                }
            }
            
            send_OnOpen();
        }
        public override void close()
        {
            simView.TopWindow.Show = false;

            Debug.Log("Close Sim");

            send_OnClose();
        }
        IEnumerator gotoSim(CoroutineAgentInterface sender, object param = null)
        {
            // Accepts the exact type or a subclass; a null param would throw at GetType.
            if (param.GetType() == typeof(Sim) || param.GetType().IsSubclassOf(typeof(Sim)))
            {
                Sim sim = (Sim)param;

                // load already assigned CurrentSim to the view, so the first open skips this block
                // and raises no OnSimChange, though the scenes below are still opened.
                if (simView.Sim != sim)
                {
                    if (simView.Sim != null)
                    {
                    }
                    simView.Sim = sim;

                    if (sim != null)
                    {
                        // Yields one frame at a time until the first scene reports loaded, so the
                        // sim needs at least one scene.
                        while (!simView.Sim.SimScenes[0].IsLoaded)
                        {
                            Debug.Log("Loaded");
                            yield return null;
                        }

                        CurrentSim.CurrentSimID = simView.UID;

                        if (OnSimChange != null)
                        {
                            OnSimChange(this, new EventArgs());
                        }
                    }

                }

                foreach (SimScene scene in sim.SimScenes)
                {
                    // Removing before adding keeps one handler per scene across repeated opens.
                    scene.OnStateLoad -= assignCameraGameObject;
                    scene.OnStateLoad += assignCameraGameObject;

                    scene.OpenSim();
                    // Each scene starts from its first state.
                    scene.Load(scene.SimStates[0].Name);
                    scene.Show = true;
                }
            }
            else if (param.GetType() == typeof(SimUX) || param.GetType().IsSubclassOf(typeof(SimUX)))
            {
                Debug.Log("SimUX");
                SimUX ux = (SimUX)param;
                simView.TopWindow.addSubWindow(ux.TopWindow);
                CurrentSim.CurrentSimUX = ux.UID;
            }        
        }
        private void assignCameraGameObject(SimScene sender, SimState state)
        {
            // Scenes and UXs are paired by index, so the scene at index 2 drives the UX at index
            // 2.
            Camera simCamera = sender.CameraGameObject.GetComponent<Camera>();

            Debug.Log("Assign Camera: " + simCamera.name);

            ((simView.Sim.SimUXs[simView.Sim.SimScenes.IndexOf(sender)].TopWindow) as cuiCameraWindow).Camera = simCamera as object;
            simView.Sim.SimUXs[simView.Sim.SimScenes.IndexOf(sender)].scene = sender;
            simView.Sim.SimUXs[simView.Sim.SimScenes.IndexOf(sender)].start();
        }
        public event SimControllerEvent OnSimChange;
        public delegate void SimControllerEvent(object sender, EventArgs args);
    }
}
