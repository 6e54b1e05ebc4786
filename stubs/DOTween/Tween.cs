// Stand-in for DOTween (DG.Tweening): Tween, Tweener and Sequence, run on the engine's frame clock (PlayerLoop.BeforeUpdate).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public abstract class Tween
	{
		public object target;
		public bool isBackwards;
		public TweenCallback onComplete;

		internal bool active = true;
		internal bool playing = true;
		internal bool isRelative;
		internal Ease easeType = Ease.OutQuad;
		internal float duration;
		internal int loops = 1;
		internal LoopType loopType = LoopType.Restart;
		internal float delay;
		internal float elapsedDelay;
		internal bool delayComplete;
		internal bool startupDone;
		internal bool isComplete;
		internal float fullPosition;
		internal Sequence sequenceParent;
		internal bool silent;

		internal bool IsSequenced { get { return sequenceParent != null; } }

		internal float FullDuration
		{
			get
			{
				if (duration <= 0) return 0;
				if (loops < 0) return float.PositiveInfinity;
				return duration * loops;
			}
		}

		internal bool TargetDestroyed
		{
			get
			{
				UnityEngine.Object o = target as UnityEngine.Object;
				return target is UnityEngine.Object && o == null;
			}
		}

		// Captures the start values (first time the tween is reached).
		internal abstract void Startup();

		// Sets the tweened value for a position inside one loop (0..duration), after the yoyo mirror.
		internal abstract void ApplyPosition(float loopPosition, int loopIndex);

		internal void EnsureStartup()
		{
			if (startupDone) return;
			startupDone = true;
			Startup();
		}

		// One frame of the clock for a tween that is not inside a sequence.
		internal void Advance(float dt)
		{
			if (!active || !playing) return;
			if (isBackwards)
			{
				if (!startupDone) return;
				GotoFull(fullPosition - dt, true);
				if (active && fullPosition <= 0)
					playing = false;
				return;
			}
			if (!delayComplete)
			{
				elapsedDelay += dt;
				if (elapsedDelay < delay) return;
				dt = elapsedDelay - delay;
				elapsedDelay = delay;
				delayComplete = true;
			}
			EnsureStartup();
			if (!active) return;
			GotoFull(fullPosition + dt, true);
		}

		// Moves to a position on the whole timeline (after the delay, loops included) and applies it.
		internal void GotoFull(float position, bool fireCallbacks)
		{
			if (!active) return;
			float full = FullDuration;
			if (position < 0) position = 0;
			// A hair of tolerance so that N frames of 1/N s complete a 1 s tween despite float sums.
			bool completes = position >= full - 1e-5f;
			if (completes) position = full;
			int loopIndex;
			float loopPosition;
			if (duration <= 0)
			{
				loopIndex = 0;
				loopPosition = completes ? duration : 0;
			}
			else if (completes)
			{
				loopIndex = loops < 0 ? 0 : loops - 1;
				loopPosition = duration;
			}
			else
			{
				loopIndex = (int)(position / duration);
				loopPosition = position - loopIndex * duration;
			}
			fullPosition = position;
			if (!completes) isComplete = false;
			bool mirrored = loopType == LoopType.Yoyo && loopIndex % 2 == 1;
			silent = !fireCallbacks;
			ApplyPosition(mirrored ? duration - loopPosition : loopPosition, loopIndex);
			silent = false;
			if (!active || !fireCallbacks) return;
			if (completes && !isComplete)
			{
				isComplete = true;
				playing = false;
				onComplete?.Invoke();
				if (active && !IsSequenced) DoKill(false);
			}
		}

		internal void DoKill(bool complete)
		{
			if (!active) return;
			if (complete && loops >= 0)
			{
				DoComplete();
				if (!active) return;
			}
			active = false;
			playing = false;
			TweenManager.Remove(this);
			OnKilled();
		}

		internal virtual void OnKilled() { }

		internal virtual void OnRewound() { }

		internal void DoComplete()
		{
			if (!active || loops < 0 || isComplete) return;
			delayComplete = true;
			elapsedDelay = delay;
			isBackwards = false;
			EnsureStartup();
			GotoFull(FullDuration, true);
		}

		internal void DoRestart(bool includeDelay, float changeDelayTo)
		{
			if (!active) return;
			if (changeDelayTo >= 0) delay = changeDelayTo;
			isBackwards = false;
			isComplete = false;
			if (startupDone) GotoFull(0, false);
			OnRewound();
			elapsedDelay = includeDelay ? 0 : delay;
			delayComplete = !includeDelay || delay <= 0;
			playing = true;
		}

		internal void DoRewind(bool includeDelay)
		{
			if (!active) return;
			playing = false;
			isComplete = false;
			if (startupDone) GotoFull(0, false);
			OnRewound();
			if (includeDelay)
			{
				elapsedDelay = 0;
				delayComplete = delay <= 0;
			}
		}
	}

	public abstract class Tweener : Tween
	{
	}

	// A tweener between a start value read at startup and an end value, through a getter and a setter.
	internal sealed class TweenerCore<T> : Tweener
	{
		readonly DOGetter<T> _getter;
		readonly DOSetter<T> _setter;
		readonly Func<T, T, float, T> _lerp;
		readonly Func<T, T, T> _add;
		readonly Func<T, T, T> _adjustEnd;
		internal T endValue;
		internal T startValue;
		T _actualEnd;

		internal TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add, Func<T, T, T> adjustEnd = null)
		{
			_getter = getter;
			_setter = setter;
			_lerp = lerp;
			_add = add;
			_adjustEnd = adjustEnd;
			this.endValue = endValue;
			this.duration = duration;
			delayComplete = true;
			TweenManager.Add(this);
		}

		internal override void Startup()
		{
			startValue = _getter();
			_actualEnd = isRelative && _add != null ? _add(startValue, endValue) : endValue;
			if (_adjustEnd != null) _actualEnd = _adjustEnd(startValue, _actualEnd);
		}

		internal override void ApplyPosition(float loopPosition, int loopIndex)
		{
			if (TargetDestroyed)
			{
				DoKill(false);
				return;
			}
			float t = duration <= 0 ? 1 : loopPosition / duration;
			_setter(_lerp(startValue, _actualEnd, EaseCurves.Evaluate(easeType, t)));
		}
	}

	public sealed class Sequence : Tween
	{
		sealed class Item
		{
			public float start;
			public Tween tween;
			public float End { get { return start + tween.delay + tween.FullDuration; } }
		}

		readonly List<Item> _items = new List<Item>();
		float _lastPosition = -1;
		int _lastLoopIndex;

		internal Sequence()
		{
			easeType = Ease.Linear;
			delayComplete = true;
			TweenManager.Add(this);
		}

		internal void AddTween(float atPosition, Tween t, bool prepend)
		{
			if (t == null || !t.active || t == this) return;
			TweenManager.Remove(t);
			t.sequenceParent = this;
			t.playing = true;
			if (t.loops < 0) t.loops = 1;
			float length = t.delay + t.FullDuration;
			if (prepend)
			{
				foreach (Item i in _items) i.start += length;
				duration += length;
				atPosition = 0;
			}
			_items.Add(new Item { start = atPosition, tween = t });
			duration = Math.Max(duration, atPosition + length);
		}

		internal override void Startup()
		{
		}

		internal override void ApplyPosition(float loopPosition, int loopIndex)
		{
			if (_lastPosition >= 0 && loopIndex != _lastLoopIndex)
			{
				// Finish the previous loop, then restart from 0 (Restart) or turn back (Yoyo).
				bool wasMirrored = loopType == LoopType.Yoyo && _lastLoopIndex % 2 == 1;
				float turn = wasMirrored ? 0 : duration;
				MoveTo(turn, !silent);
				if (loopType != LoopType.Yoyo)
				{
					MoveTo(0, false);
					_lastPosition = -1;
				}
			}
			_lastLoopIndex = loopIndex;
			float eased = duration <= 0 ? loopPosition : EaseCurves.Evaluate(easeType, loopPosition / duration) * duration;
			MoveTo(eased, !silent);
		}

		// Moves the timeline from the last position to a new one, updating the nested tweens on the way.
		void MoveTo(float position, bool fireCallbacks)
		{
			float previous = _lastPosition;
			bool forward = previous < 0 || position >= previous;
			List<Item> ordered = new List<Item>(_items);
			ordered.Sort((a, b) => forward ? a.start.CompareTo(b.start) : b.start.CompareTo(a.start));
			foreach (Item item in ordered)
			{
				if (!active) return;
				Tween t = item.tween;
				if (!t.active || t.TargetDestroyed) continue;
				float low = forward ? Math.Max(previous, 0) : position;
				float high = forward ? position : previous;
				if (item.start > high || item.End < low) continue;
				float local = position - item.start - t.delay;
				if (local < 0)
				{
					if (!t.startupDone) continue;
					local = 0;
				}
				else
				{
					t.EnsureStartup();
				}
				t.GotoFull(Math.Min(local, t.FullDuration), fireCallbacks);
			}
			_lastPosition = position;
		}

		internal override void OnRewound()
		{
			_lastPosition = -1;
			_lastLoopIndex = 0;
		}

		internal override void OnKilled()
		{
			foreach (Item item in _items)
			{
				if (item.tween.active) item.tween.DoKill(false);
			}
		}
	}

	// Runs every tween that is not nested in a sequence, once per frame before the MonoBehaviour updates.
	internal static class TweenManager
	{
		static readonly List<Tween> _tweens = new List<Tween>();

		static TweenManager()
		{
			PlayerLoop.BeforeUpdate += Update;
		}

		internal static void Add(Tween t)
		{
			if (!_tweens.Contains(t)) _tweens.Add(t);
		}

		internal static void Remove(Tween t)
		{
			_tweens.Remove(t);
		}

		internal static List<Tween> All()
		{
			return new List<Tween>(_tweens);
		}

		static void Update()
		{
			if (_tweens.Count == 0) return;
			foreach (Tween t in _tweens.ToArray())
			{
				if (!t.active || t.IsSequenced) continue;
				if (t.TargetDestroyed)
				{
					t.DoKill(false);
					continue;
				}
				try
				{
					// Each tween here advances by Time.deltaTime alone. DOTween also scales the
					// step by DOTween.timeScale and by each tween's own timeScale, and neither
					// setting exists in this stub.
					t.Advance(Time.deltaTime);
				}
				catch (Exception e)
				{
					Debug.LogError("DOTween: a tween callback threw: " + e);
				}
			}
		}
	}
}
