// Stand-in for the Messenger event bus: the static Messenger (listeners by event name, 0..2 arguments) and the Callback delegates.
// A broadcast with no listener does nothing; removing a listener that is not there does nothing; a listener or a broadcast
// whose signature differs from the one already registered for the event is ignored with an error line.
using System;
using System.Collections.Generic;
using UnityEngine;

public delegate void Callback();
public delegate void Callback<T>(T arg1);
public delegate void Callback<T, U>(T arg1, U arg2);
public delegate void Callback<T, U, V>(T arg1, U arg2, V arg3);

public static class Messenger
{
	public static Dictionary<string, Delegate> eventTable = new Dictionary<string, Delegate>();

	// Events that Cleanup keeps.
	public static List<string> permanentMessages = new List<string>();

	// Removes every event except the permanent ones.
	public static void Cleanup()
	{
		List<string> toRemove = new List<string>();
		foreach (KeyValuePair<string, Delegate> pair in eventTable)
		{
			if (!permanentMessages.Contains(pair.Key)) toRemove.Add(pair.Key);
		}
		foreach (string eventType in toRemove) eventTable.Remove(eventType);
	}

	#region Add / Remove

	static void Add(string eventType, Delegate listener)
	{
		if (listener == null) return;
		Delegate existing;
		if (eventTable.TryGetValue(eventType, out existing) && existing != null)
		{
			if (existing.GetType() != listener.GetType())
			{
				Debug.LogError("Messenger: listener for \"" + eventType + "\" has signature " + listener.GetType().Name + " but the event has " + existing.GetType().Name + "; ignored");
				return;
			}
			eventTable[eventType] = Delegate.Combine(existing, listener);
		}
		else
		{
			eventTable[eventType] = listener;
		}
	}

	static void Remove(string eventType, Delegate listener)
	{
		Delegate existing;
		if (listener == null || !eventTable.TryGetValue(eventType, out existing)) return;
		if (existing == null || existing.GetType() != listener.GetType()) return;
		Delegate rest = Delegate.Remove(existing, listener);
		if (rest == null) eventTable.Remove(eventType);
		else eventTable[eventType] = rest;
	}

	public static void AddListener(string eventType, Callback handler) { Add(eventType, handler); }
	public static void AddListener<T>(string eventType, Callback<T> handler) { Add(eventType, handler); }
	public static void AddListener<T, U>(string eventType, Callback<T, U> handler) { Add(eventType, handler); }

	public static void RemoveListener(string eventType, Callback handler) { Remove(eventType, handler); }
	public static void RemoveListener<T>(string eventType, Callback<T> handler) { Remove(eventType, handler); }
	public static void RemoveListener<T, U>(string eventType, Callback<T, U> handler) { Remove(eventType, handler); }

	#endregion

	#region Broadcast

	static D Listeners<D>(string eventType) where D : Delegate
	{
		Delegate d;
		if (!eventTable.TryGetValue(eventType, out d) || d == null) return null;
		D typed = d as D;
		if (typed == null)
		{
			Debug.LogError("Messenger: broadcast of \"" + eventType + "\" as " + typeof(D).Name + " but its listeners are " + d.GetType().Name + "; ignored");
		}
		return typed;
	}

	public static void Broadcast(string eventType)
	{
		Listeners<Callback>(eventType)?.Invoke();
	}

	public static void Broadcast<T>(string eventType, T arg1)
	{
		Listeners<Callback<T>>(eventType)?.Invoke(arg1);
	}

	public static void Broadcast<T, U>(string eventType, T arg1, U arg2)
	{
		Listeners<Callback<T, U>>(eventType)?.Invoke(arg1, arg2);
	}
	#endregion
}
