/*
 * Observable events whose handlers take zero to three arguments, a path object that finds such an
 * event through a resolver, and a list that reports additions. Each event keeps its own typed
 * handler chain. fire runs that chain and then raises the base onFire, so an observer of
 * ObservableEventBase hears every firing, whatever the event's arguments. Handlers are added and
 * removed with + and -, which change the event in place and hand the same instance back.
 */
using System;
using System.Collections.Generic;
using Castle.Serialization;

namespace Castle.Generics
{
	/// <summary>
	/// Base of every observable event: whoever only needs to know that an event fired
	/// subscribes to onFire, whatever the event's arguments.
	/// </summary>
	public abstract class ObservableEventBase
	{
		public event SenderDelegate<ObservableEventBase> onFire;

		protected void sendOnFire()
		{
			if (onFire != null)
				onFire(this);
		}

		public virtual void Clear()
		{
			onFire = null;
		}
	}

	public class ObservableEvent : ObservableEventBase
	{
		protected Delegate handlers;

		/// <summary>
		/// With no typed handlers attached, onFire is still raised.
		/// </summary>
		public void fire()
		{
			if (handlers != null)
				handlers();
			sendOnFire();
		}

		/// <summary>
		/// Drops both the typed handlers and the base onFire subscribers.
		/// </summary>
		public override void Clear()
		{
			handlers = null;
			base.Clear();
		}

		/// <summary>
		/// Changes e and returns it, so after ev += d every holder of ev sees the new handler. e
		/// must not be null, because e.handlers is read.
		/// </summary>
		public static ObservableEvent operator +(ObservableEvent e, Delegate d)
		{
			e.handlers += d;
			return e;
		}

		public static ObservableEvent operator -(ObservableEvent e, Delegate d)
		{
			e.handlers -= d;
			return e;
		}
	}

	public class ObservableEvent<T> : ObservableEventBase
	{
		protected SenderDelegate<T> handlers;

		public void fire(T sender)
		{
			if (handlers != null)
				handlers(sender);
			sendOnFire();
		}

		public override void Clear()
		{
			handlers = null;
			base.Clear();
		}

		public static ObservableEvent<T> operator +(ObservableEvent<T> e, SenderDelegate<T> d)
		{
			e.handlers += d;
			return e;
		}

		public static ObservableEvent<T> operator -(ObservableEvent<T> e, SenderDelegate<T> d)
		{
			e.handlers -= d;
			return e;
		}
	}

	public class ObservableEvent<T1, T2> : ObservableEventBase
	{
		protected SenderDelegateResult<T1, T2> handlers;

		public void fire(T1 sender, T2 result)
		{
			if (handlers != null)
				handlers(sender, result);
			sendOnFire();
		}

		public override void Clear()
		{
			handlers = null;
			base.Clear();
		}

		public static ObservableEvent<T1, T2> operator +(ObservableEvent<T1, T2> e, SenderDelegateResult<T1, T2> d)
		{
			e.handlers += d;
			return e;
		}

		public static ObservableEvent<T1, T2> operator -(ObservableEvent<T1, T2> e, SenderDelegateResult<T1, T2> d)
		{
			e.handlers -= d;
			return e;
		}
	}

	public class ObservableEvent<T1, T2, T3> : ObservableEventBase
	{
		protected SenderDelegateResultResult<T1, T2, T3> handlers;

		public void fire(T1 sender, T2 result1, T3 result2)
		{
			if (handlers != null)
				handlers(sender, result1, result2);
			sendOnFire();
		}

		public override void Clear()
		{
			handlers = null;
			base.Clear();
		}

		public static ObservableEvent<T1, T2, T3> operator +(ObservableEvent<T1, T2, T3> e, SenderDelegateResultResult<T1, T2, T3> d)
		{
			e.handlers += d;
			return e;
		}

		public static ObservableEvent<T1, T2, T3> operator -(ObservableEvent<T1, T2, T3> e, SenderDelegateResultResult<T1, T2, T3> d)
		{
			e.handlers -= d;
			return e;
		}
	}

	/// <summary>
	/// A serializable path to an observable event; resolve finds the event through the resolver
	/// its owner hands in.
	/// </summary>
	public class ObservableEventPathObject : iObservableEventPath, iSerializable
	{
		public string ObservedEventPath { get; set; } = string.Empty;

		/// <summary>
		/// Left out of XML, so only the path is stored; resolve finds the event again.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public ObservableEventBase ObservedEvent { get; protected set; }

		/// <summary>
		/// ObservedEvent is worked out again on every call. It is null when no resolver is given or
		/// the path is empty; otherwise it is whatever the resolver returns for the path.
		/// </summary>
		public ObservableEventBase resolve(ObservableEventPathResolverDel resolver)
		{
			ObservedEvent = (resolver != null && !string.IsNullOrEmpty(ObservedEventPath)) ? resolver(ObservedEventPath) : null;
			return ObservedEvent;
		}
	}

	/// <summary>
	/// A list that tells its observers of each item added.
	/// </summary>
	public class ObservedList<T> : System.Collections.ObjectModel.Collection<T>
	{
		public event SenderDelegate<T> Added;

		/// <summary>
		/// Collection&lt;T&gt;.Add also goes through InsertItem, so both Add and Insert raise Added
		/// once the item is in place. Replacing an item through the indexer does not raise it.
		/// </summary>
		protected override void InsertItem(int index, T item)
		{
			base.InsertItem(index, item);
			if (Added != null)
				Added(item);
		}
	}
}
