/*
 * Base class for module controllers. It defines the abstract load, open, close and Dispose
 * lifecycle, and a protected send_ method for each kind of notification. Each send_ method first
 * raises the instance event and then the matching static _All event, so code can watch one
 * controller or every controller at once. A new args object is built for each invocation, and its
 * ActionType matches the event. Derived controllers decide when to call these methods, for example
 * right after their own load, open, close or Dispose work.
 */
using System;

using UnityEngine;
using Castle;

namespace CyleTia
{
    public abstract class ModuleController : IDisposable
    {
        public delegate void ModuleControllerDelegate (ModuleController sender, ModuleControllerDelegateArgs args);
		public delegate void ModuleControllerPageDelegate (ModuleController sender, ModuleControllerPageDelegateArgs args);

        /// <summary>
        /// Carries which lifecycle step was raised. Action is readonly, so handlers that share an
        /// event cannot change it.
        /// </summary>
        public class ModuleControllerDelegateArgs : EventArgs
		{
			public enum ActionType
			{
				Open,Close,Load,Dispose,PageChange,Request_Serialize
			}
			public readonly ActionType Action;
			
			public ModuleControllerDelegateArgs (ActionType _action)
            {
                Action = _action;
            }
        }
		
		/// <summary>
		/// Adds the iPage involved to the base action, and is used only for PageChange
		/// notifications.
		/// </summary>
		public class ModuleControllerPageDelegateArgs : ModuleControllerDelegateArgs
		{
            public readonly iPage page;
			
			public ModuleControllerPageDelegateArgs (ActionType _action, iPage _page) : base (_action)
            {
                page = _page;
            }
        }
		
		#region Events
		//this class level events are defined here, but meant to be triggered by derived class
        public event ModuleControllerDelegate OnLoad;
        /// <summary>
        /// Static events are shared by every ModuleController, and each subscriber stays referenced
        /// until it unsubscribes.
        /// </summary>
        public event ModuleControllerDelegate OnOpen;
        public event ModuleControllerDelegate OnClose;
        public event ModuleControllerDelegate OnDispose;
				
		public event ModuleControllerPageDelegate OnPageChange;

        public event ModuleControllerDelegate Handle_RequestSerialization;

        //static events to subscribe to for receiving events of all controllers
        public static event ModuleControllerDelegate OnLoad_All;
        public static event ModuleControllerDelegate OnOpen_All;
        public static event ModuleControllerDelegate OnClose_All;
        public static event ModuleControllerDelegate OnDispose_All;

        public static event ModuleControllerPageDelegate OnPageChange_All;

        public static event ModuleControllerDelegate Handle_RequestSerialization_All;
        #endregion


        #region initialize and dispose
        /// <summary>
        /// The window manager is kept for derived classes, which pass it to the views they create.
        /// </summary>
        public ModuleController (cuiWindowManagerMulti_Unity3DOrtho mgr)
        {
            this.mgr = mgr;
        }

        cuiWindowManagerMulti_Unity3DOrtho _mgr;
        public cuiWindowManagerMulti_Unity3DOrtho mgr
        {
            set { _mgr = value; }
            get { return _mgr; }
        }

        public abstract void load();
        public abstract void Dispose();

        //controller specific events.
        public abstract void open ();
        public abstract void close ();
        #endregion

        #region Sending events
        //controller sending events
        protected void send_OnLoad()
        {
            // Each event is raised only if it has subscribers. The instance event always runs
            // before the static one.
            if (OnLoad != null)
                OnLoad(this, new ModuleControllerDelegateArgs(ModuleControllerDelegateArgs.ActionType.Load));
            if (OnLoad_All != null)
                OnLoad_All(this, new ModuleControllerDelegateArgs(ModuleControllerDelegateArgs.ActionType.Load));
        }
        protected void send_OnOpen()
        {
            if (OnOpen != null)
                OnOpen(this, new ModuleControllerDelegateArgs(ModuleControllerDelegateArgs.ActionType.Open));
            if (OnOpen_All != null)
                OnOpen_All(this, new ModuleControllerDelegateArgs(ModuleControllerDelegateArgs.ActionType.Open));
        }
        protected void send_OnClose()
        {
            if (OnClose != null)
                OnClose(this, new ModuleControllerDelegateArgs(ModuleControllerDelegateArgs.ActionType.Close));
            if (OnClose_All != null)
                OnClose_All(this, new ModuleControllerDelegateArgs(ModuleControllerDelegateArgs.ActionType.Close));
        }

        protected void send_OnDispose()
        {
            if (OnDispose != null)
                OnDispose(this, new ModuleControllerDelegateArgs(ModuleControllerDelegateArgs.ActionType.Dispose));
            if (OnDispose_All != null)
                OnDispose_All(this, new ModuleControllerDelegateArgs(ModuleControllerDelegateArgs.ActionType.Dispose));
        }

        protected void send_Handle_RequestSerialization ()
        {
            if (Handle_RequestSerialization != null)
                Handle_RequestSerialization(this, new ModuleControllerDelegateArgs(ModuleControllerDelegateArgs.ActionType.Request_Serialize));
            if (Handle_RequestSerialization_All != null)
                Handle_RequestSerialization_All(this, new ModuleControllerDelegateArgs(ModuleControllerDelegateArgs.ActionType.Request_Serialize));
        }

        /// <summary>
        /// The page is wrapped in its own args type, so OnPageChange handlers receive both the
        /// PageChange action and the page.
        /// </summary>
        protected void send_OnPageChange (iPage page)
        {
            if (OnPageChange != null)
                OnPageChange(this, new ModuleControllerPageDelegateArgs(ModuleControllerDelegateArgs.ActionType.PageChange, page));
            if (OnPageChange_All != null)
                OnPageChange_All(this, new ModuleControllerPageDelegateArgs(ModuleControllerDelegateArgs.ActionType.PageChange, page));
        }
        #endregion
    }
}
