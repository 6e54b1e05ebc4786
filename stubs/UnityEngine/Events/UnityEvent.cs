// Stand-in for the Unity engine: UnityEvent / UnityEvent<T0> and the UnityAction delegates (runtime listeners only).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	[Serializable]
	public abstract class UnityEventBase
	{
		// Runtime listeners, in the order they were added.
		internal readonly List<Delegate> _listeners = new List<Delegate>();

		public void RemoveAllListeners()
		{
			_listeners.Clear();
		}

		internal void AddDelegate(Delegate d)
		{
			if (d != null)
				_listeners.Add(d);
		}

		internal void RemoveDelegate(Delegate d)
		{
			// Like Unity, removes every registration of the same target and method.
			if (d != null)
				_listeners.RemoveAll(l => l.Equals(d));
		}

		// A copy of the list, so that listeners may add or remove listeners while the event runs.
		internal Delegate[] Snapshot() => _listeners.ToArray();
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public UnityEvent() { }
		public void AddListener(UnityAction call) => AddDelegate(call);
		public void RemoveListener(UnityAction call) => RemoveDelegate(call);
		public void Invoke()
		{
			foreach (Delegate d in Snapshot())
				((UnityAction)d)();
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public UnityEvent() { }
		public void AddListener(UnityAction<T0> call) => AddDelegate(call);
		public void RemoveListener(UnityAction<T0> call) => RemoveDelegate(call);
		public void Invoke(T0 arg0)
		{
			foreach (Delegate d in Snapshot())
				((UnityAction<T0>)d)(arg0);
		}
	}
}
