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

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;

		public WaitWhile(Func<bool> predicate)
		{
			m_Predicate = predicate;
		}

		public override bool keepWaiting => m_Predicate();
	}

	public class AsyncOperation : YieldInstruction
	{
		bool m_isDone;
		float m_progress;
		Action<AsyncOperation> m_completed;

		public AsyncOperation() { }

		public virtual bool isDone => m_isDone;

		public virtual float progress => m_isDone ? 1f : m_progress;

		public int priority { get; set; }

		public bool allowSceneActivation { get; set; } = true;

		public event Action<AsyncOperation> completed
		{
			add
			{
				if (isDone)
					value?.Invoke(this);
				else
				{
					m_completed += value;
					if (!s_watched.Contains(this))
						s_watched.Add(this);
				}
			}
			remove { m_completed -= value; }
		}

		static readonly List<AsyncOperation> s_watched = new List<AsyncOperation>();

		// raises completed for the watched operations that got done (polled once per frame)
		internal static void PollCompleted()
		{
			if (s_watched.Count == 0)
				return;
			foreach (AsyncOperation op in s_watched.ToArray())
			{
				bool done;
				try
				{
					done = op.isDone;
				}
				catch (Exception)
				{
					done = true;
				}
				if (done)
				{
					s_watched.Remove(op);
					op.RaiseCompleted();
				}
			}
		}

		internal static void ResetWatched() => s_watched.Clear();

		internal void SetProgress(float p) { m_progress = p; }

		// marks the operation done and raises completed
		internal protected void Complete()
		{
			if (m_isDone)
				return;
			m_isDone = true;
			m_progress = 1f;
			s_watched.Remove(this);
			RaiseCompleted();
		}

		protected void RaiseCompleted()
		{
			Action<AsyncOperation> c = m_completed;
			m_completed = null;
			try
			{
				c?.Invoke(this);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal IEnumerator m_routine;
		internal string m_methodName;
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

		internal static void Stop(MonoBehaviour owner, string methodName)
		{
			foreach (Coroutine c in s_all.ToArray())
				if (c.m_owner == owner && c.m_methodName == methodName)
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

	// MonoBehaviour.Invoke / InvokeRepeating
	internal static class Invokes
	{
		class Entry
		{
			public MonoBehaviour owner;
			public string method;
			public double due;
			public float repeat;
		}

		static readonly List<Entry> s_entries = new List<Entry>();

		internal static void Add(MonoBehaviour owner, string method, float time, float repeat)
		{
			s_entries.Add(new Entry { owner = owner, method = method, due = Time.s_time + Math.Max(0f, time), repeat = repeat });
		}

		internal static void Cancel(MonoBehaviour owner, string method)
		{
			s_entries.RemoveAll(e => ReferenceEquals(e.owner, owner) && (method == null || e.method == method));
		}

		internal static bool IsInvoking(MonoBehaviour owner, string method) => s_entries.Exists(e => ReferenceEquals(e.owner, owner) && (method == null || e.method == method));

		internal static void Run()
		{
			foreach (Entry e in s_entries.ToArray())
			{
				if (!s_entries.Contains(e))
					continue;
				if (e.owner.m_destroyed)
				{
					s_entries.Remove(e);
					continue;
				}
				if (Time.s_time + 1e-6 < e.due)
					continue;
				if (e.repeat > 0f)
					e.due += e.repeat;
				else
					s_entries.Remove(e);
				if (!Engine.IsLive(e.owner.m_gameObject))
					continue;
				var m = Engine.FindMethod(e.owner.GetType(), e.method, 0);
				if (m == null)
					Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
				else
					Engine.CallMessage(e.owner, m);
			}
		}

		internal static void Reset() => s_entries.Clear();
	}
}
