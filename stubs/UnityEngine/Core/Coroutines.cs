// Stand-in for the Unity engine: coroutines and yield instructions (WaitForSeconds, WaitUntil, AsyncOperation, ...).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;

		public WaitForSeconds(float seconds)
		{
			m_Seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current => null;

		public bool MoveNext() => keepWaiting;

		public virtual void Reset() { }
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		double m_until = -1;

		public float waitTime { get; set; }

		public WaitForSecondsRealtime(float time)
		{
			waitTime = time;
		}

		public override bool keepWaiting
		{
			get
			{
				// The wait is measured on Time.s_unscaledTime here, where Unity's
				// WaitForSecondsRealtime reads Time.realtimeSinceStartup.
				if (m_until < 0)
					m_until = Time.s_unscaledTime + waitTime;
				if (Time.s_unscaledTime + 1e-9 < m_until)
					return true;
				m_until = -1;
				return false;
			}
		}

		public override void Reset() { m_until = -1; }
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;

		public WaitUntil(Func<bool> predicate)
		{
			m_Predicate = predicate;
		}

		public override bool keepWaiting => !m_Predicate();
	}

	/// <summary>
	/// Only isDone is offered here; Unity's AsyncOperation also has progress, priority,
	/// allowSceneActivation and the completed event.
	/// </summary>
	public class AsyncOperation : YieldInstruction
	{
		bool m_isDone;

		public AsyncOperation() { }

		public virtual bool isDone => m_isDone;

		// marks the operation done
		internal protected void Complete()
		{
			m_isDone = true;
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal IEnumerator m_routine;
		internal bool m_done;
		internal object m_wait;
		internal int m_yieldFrame;
		internal double m_until;
		internal readonly List<Coroutine> m_waiters = new List<Coroutine>();

		internal Coroutine() { }
	}

	internal static class Coroutines
	{
		enum Phase { Update, FixedUpdate, EndOfFrame }

		static readonly List<Coroutine> s_all = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			if (owner.m_destroyed || owner.m_gameObject == null || !Engine.IsLive(owner.m_gameObject))
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { m_owner = owner, m_routine = routine };
			c.m_stack.Push(routine);
			s_all.Add(c);
			Advance(c);
			return c;
		}

		// runs the coroutine until its next wait
		static void Advance(Coroutine c)
		{
			while (!c.m_done)
			{
				if (c.m_owner.m_destroyed || !Engine.IsLive(c.m_owner.m_gameObject))
				{
					Finish(c);
					return;
				}
				IEnumerator top = c.m_stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e, c.m_owner);
					Finish(c);
					return;
				}
				if (c.m_done)
					return;
				if (!more)
				{
					c.m_stack.Pop();
					if (c.m_stack.Count == 0)
					{
						Finish(c);
						return;
					}
					continue;
				}
				object y = top.Current;
				c.m_yieldFrame = Time.s_frameCount;
				c.m_wait = y;
				switch (y)
				{
					case null:
						return;
					case WaitForSeconds w:
						c.m_until = Time.s_time + w.m_Seconds;
						return;
					case Coroutine other:
						if (other.m_done)
							continue;
						other.m_waiters.Add(c);
						return;
					case CustomYieldInstruction cy:
						if (!KeepWaiting(c, cy))
							continue;
						return;
					case IEnumerator nested:
						c.m_stack.Push(nested);
						continue;
					default:
						return;
				}
			}
		}

		static bool KeepWaiting(Coroutine c, CustomYieldInstruction cy)
		{
			try
			{
				return cy.keepWaiting;
			}
			catch (Exception e)
			{
				Debug.LogException(e, c.m_owner);
				Finish(c);
				return true;
			}
		}

		static void Finish(Coroutine c)
		{
			if (c.m_done)
				return;
			c.m_done = true;
			c.m_wait = null;
			s_all.Remove(c);
			Coroutine[] waiters = c.m_waiters.ToArray();
			c.m_waiters.Clear();
			foreach (Coroutine w in waiters)
				if (!w.m_done && w.m_wait == c)
					Advance(w);
		}

		static bool Ready(Coroutine c, Phase phase)
		{
			object y = c.m_wait;
			switch (y)
			{
				case WaitForEndOfFrame _:
					return phase == Phase.EndOfFrame;
				case WaitForFixedUpdate _:
					return phase == Phase.FixedUpdate;
			}
			if (phase != Phase.Update)
				return false;
			switch (y)
			{
				case null:
					return c.m_yieldFrame < Time.s_frameCount;
				case WaitForSeconds _:
					return c.m_yieldFrame < Time.s_frameCount && Time.s_time + 1e-6 >= c.m_until;
				case Coroutine other:
					return other.m_done;
				case CustomYieldInstruction cy:
					return !KeepWaiting(c, cy);
				case AsyncOperation op:
					return c.m_yieldFrame < Time.s_frameCount && op.isDone;
				default:
					return c.m_yieldFrame < Time.s_frameCount;
			}
		}

		static void RunPhase(Phase phase)
		{
			foreach (Coroutine c in s_all.ToArray())
			{
				if (c.m_done)
					continue;
				if (Ready(c, phase) && !c.m_done)
					Advance(c);
			}
		}

		internal static void RunUpdatePhase() => RunPhase(Phase.Update);

		internal static void RunFixedPhase() => RunPhase(Phase.FixedUpdate);

		internal static void RunEndOfFramePhase() => RunPhase(Phase.EndOfFrame);

		internal static void Stop(MonoBehaviour owner, Coroutine routine)
		{
			if (routine.m_owner == owner)
				Finish(routine);
		}

		internal static void Stop(MonoBehaviour owner, IEnumerator routine)
		{
			foreach (Coroutine c in s_all.ToArray())
				if (c.m_owner == owner && (c.m_routine == routine || c.m_stack.Contains(routine)))
					Finish(c);
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			if (s_all.Count == 0)
				return;
			foreach (Coroutine c in s_all.ToArray())
				if (ReferenceEquals(c.m_owner, owner))
					Finish(c);
		}

		internal static void Reset() => s_all.Clear();
	}
}
