/*
 * Keeps a map from each registered LayoutModel to its top cuiWindow, and relays static load and
 * destroy notifications for layouts. Each manager's constructor subscribes it to the static
 * destroy event. Calling Send_OnDestroyLayout with a model therefore removes that model from the
 * map of every manager still subscribed. Handlers are added to and removed from both events
 * through compare-and-swap retry loops instead of a lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Castle.Layouts
{
	/// <summary>
	/// Layout Model Manager.
	/// </summary>
	public class LayoutModelManager
	{
		#region class LayoutModelManager

		#region Events
		private static LayoutModelEvent OnLoadLayoutEvent;
		public static event LayoutModelEvent OnLoadLayout
		{
			add
			{
				LayoutModelEvent tmpEvent = OnLoadLayoutEvent;
				LayoutModelEvent prevEvent;
				do
				{
					prevEvent = tmpEvent;
					var newEvent = ( LayoutModelEvent )Delegate.Combine( prevEvent, value );
					// CompareExchange returns the delegate it found in the field. If that differs
					// from prevEvent, another thread changed the list after it was read, so the
					// loop combines again on the newer list.
					tmpEvent = System.Threading.Interlocked.CompareExchange( ref OnLoadLayoutEvent, newEvent, prevEvent );
				}
				while( tmpEvent != prevEvent );
			}
			remove
			{
				LayoutModelEvent tmpEvent = OnLoadLayoutEvent;
				LayoutModelEvent prevEvent;
				do
				{
					prevEvent = tmpEvent;
					var newEvent = ( LayoutModelEvent )Delegate.Remove( prevEvent, value );
					tmpEvent = System.Threading.Interlocked.CompareExchange( ref OnLoadLayoutEvent, newEvent, prevEvent );
				}
				while( tmpEvent != prevEvent );
			}
		}

		private static LayoutModelEvent OnDestroyLayoutEvent; 
		public static event LayoutModelEvent OnDestroyLayout
		{
			add
			{
				LayoutModelEvent tmpEvent = OnDestroyLayoutEvent;
				LayoutModelEvent prevEvent;
				do
				{
					prevEvent = tmpEvent;
					var newEvent = ( LayoutModelEvent )Delegate.Combine( prevEvent, value );
					tmpEvent = System.Threading.Interlocked.CompareExchange( ref OnDestroyLayoutEvent, newEvent, prevEvent );
				}
				while( tmpEvent != prevEvent );
			}
			remove
			{
				LayoutModelEvent tmpEvent = OnDestroyLayoutEvent;
				LayoutModelEvent prevEvent;
				do
				{
					prevEvent = tmpEvent;
					var newEvent = ( LayoutModelEvent )Delegate.Remove( prevEvent, value );
					tmpEvent = System.Threading.Interlocked.CompareExchange( ref OnDestroyLayoutEvent, newEvent, prevEvent );
				}
				while( tmpEvent != prevEvent );
			}
		}
		#endregion

		#region events_methods
		public static void Send_OnLoadLayout( LayoutModel sender, LayoutModelEventArgs args )
		{
			if( OnLoadLayoutEvent != null )
				OnLoadLayoutEvent( sender, args );
		}

		public static void Send_OnDestroyLayout( LayoutModel sender, LayoutModelEventArgs args )
		{
			if( OnDestroyLayoutEvent != null )
				OnDestroyLayoutEvent( sender, args );
		}
		#endregion

		/// <summary>
		/// Keys are the registered models and values are the top windows passed with them.
		/// </summary>
		protected Dictionary<LayoutModel, cuiWindow> dict = new Dictionary<LayoutModel, cuiWindow>();
		protected LayoutModelManager()
		{
			// Removing before adding keeps at most one copy of this instance's handler in the
			// static list.
			OnDestroyLayout -= new LayoutModelEvent( LayoutModel_RemoveLayout );
			OnDestroyLayout += new LayoutModelEvent( LayoutModel_RemoveLayout );
		}

		~LayoutModelManager()
		{
		}

		public IList<LayoutModel> LayoutModels
		{
			get
			{
				// Returns a new list, so later changes to the map don't show in it and edits to it
				// don't reach the map.
				return dict.Keys.ToList();
			}
		}

		public void addLayoutModel( LayoutModel model, cuiWindow topWindow )
		{
			// Null models are ignored because the dictionary can't take a null key. Adding a model
			// already present replaces its window.
			if( model != null )
				dict[ model ] = topWindow;
		}

		public void removeLayoutModel( LayoutModel model )
		{
			try
			{
				if( dict.Keys.Contains( model ) )
				{
					dict.Remove( model );
				}
			}
			catch( Exception error )
			{
				Debug.LogException( error );
			}
			return;
		}

		public void removeAll()
		{
			try
			{

				dict.Clear();
			}
			catch( Exception error )
			{
				Debug.LogException( error );
			}
		}

		private void LayoutModel_AddLayout( LayoutModel sender, LayoutModelEventArgs args )
		{
			// The cast throws if sender is not a LayoutModelReadonly.
			addLayoutModel( sender , ( ( LayoutModelReadonly )sender ).TopWindow );
		}
		private void LayoutModel_RemoveLayout( LayoutModel sender, LayoutModelEventArgs args )
		{
			removeLayoutModel( sender );
		}

		#endregion
	}
}
