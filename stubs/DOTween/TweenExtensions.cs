// Stand-in for DOTween (DG.Tweening): the settings (SetEase, SetLoops, OnComplete, Append...) and control (Kill, Play, Pause, Restart...) extension methods.
using System;
using UnityEngine;

namespace DG.Tweening
{
	public static class TweenSettingsExtensions
	{
		public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween
		{
			if (t != null && t.active) t.autoKill = autoKillOnCompletion;
			return t;
		}

		public static T SetId<T>(this T t, object objectId) where T : Tween
		{
			if (t != null && t.active) t.id = objectId;
			return t;
		}

		public static T SetTarget<T>(this T t, object target) where T : Tween
		{
			if (t != null && t.active) t.target = target;
			return t;
		}

		public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
		{
			if (t == null || !t.active) return t;
			t.loops = loops == 0 ? 1 : loops;
			t.loopType = loopType;
			return t;
		}

		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			if (t != null && t.active) t.easeType = ease;
			return t;
		}

		public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween
		{
			if (t != null && t.active && !t.startupDone) t.isRelative = isRelative;
			return t;
		}

		public static T SetDelay<T>(this T t, float delay) where T : Tween
		{
			if (t == null || !t.active || t.startupDone) return t;
			t.delay = delay;
			t.elapsedDelay = 0;
			t.delayComplete = delay <= 0;
			return t;
		}

		public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
		{
			if (t != null && t.active) t.isIndependentUpdate = isIndependentUpdate;
			return t;
		}

		public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate = false) where T : Tween
		{
			if (t != null && t.active) t.isIndependentUpdate = isIndependentUpdate;
			return t;
		}

		public static T SetAs<T>(this T t, TweenParams tweenParams) where T : Tween
		{
			if (t != null && t.active && tweenParams != null) tweenParams.ApplyTo(t);
			return t;
		}

		public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
		{
			if (t != null && t.active) t.onStart = action;
			return t;
		}

		public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween
		{
			if (t != null && t.active) t.onPlay = action;
			return t;
		}

		public static T OnPause<T>(this T t, TweenCallback action) where T : Tween
		{
			if (t != null && t.active) t.onPause = action;
			return t;
		}

		public static T OnRewind<T>(this T t, TweenCallback action) where T : Tween
		{
			if (t != null && t.active) t.onRewind = action;
			return t;
		}

		public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
		{
			if (t != null && t.active) t.onUpdate = action;
			return t;
		}

		public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			if (t != null && t.active) t.onStepComplete = action;
			return t;
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			if (t != null && t.active) t.onComplete = action;
			return t;
		}

		public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
		{
			if (t != null && t.active) t.onKill = action;
			return t;
		}

		public static Sequence Append(this Sequence s, Tween t)
		{
			if (s != null && s.active) s.AddTween(s.duration, t, false);
			return s;
		}

		public static Sequence Prepend(this Sequence s, Tween t)
		{
			if (s != null && s.active) s.AddTween(0, t, true);
			return s;
		}

		public static Sequence Join(this Sequence s, Tween t)
		{
			if (s != null && s.active) s.AddTween(s.LastInsertTime, t, false);
			return s;
		}

		public static Sequence Insert(this Sequence s, float atPosition, Tween t)
		{
			if (s != null && s.active) s.AddTween(atPosition, t, false);
			return s;
		}

		public static Sequence AppendInterval(this Sequence s, float interval)
		{
			if (s != null && s.active) s.AddInterval(interval, false);
			return s;
		}

		public static Sequence PrependInterval(this Sequence s, float interval)
		{
			if (s != null && s.active) s.AddInterval(interval, true);
			return s;
		}

		public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
		{
			if (s != null && s.active && callback != null) s.AddCallback(s.duration, callback, false);
			return s;
		}

		public static Sequence PrependCallback(this Sequence s, TweenCallback callback)
		{
			if (s != null && s.active && callback != null) s.AddCallback(0, callback, true);
			return s;
		}

		public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback)
		{
			if (s != null && s.active && callback != null) s.AddCallback(atPosition, callback, false);
			return s;
		}
	}

	public static class TweenExtensions
	{
		public static void Kill(this Tween t, bool complete = false)
		{
			if (t != null) t.DoKill(complete);
		}

		public static void Complete(this Tween t)
		{
			if (t != null) t.DoComplete();
		}

		public static T Pause<T>(this T t) where T : Tween
		{
			if (t != null && t.active && t.playing)
			{
				t.playing = false;
				t.onPause?.Invoke();
			}
			return t;
		}

		public static T Play<T>(this T t) where T : Tween
		{
			if (t != null && t.active && !t.isComplete && !t.playing)
			{
				t.playing = true;
				t.onPlay?.Invoke();
			}
			return t;
		}

		public static void PlayForward(this Tween t)
		{
			if (t == null || !t.active) return;
			t.isBackwards = false;
			if (!t.isComplete) t.playing = true;
		}

		public static void PlayBackwards(this Tween t)
		{
			if (t == null || !t.active) return;
			t.isBackwards = true;
			t.isComplete = false;
			t.playing = true;
		}

		public static void TogglePause(this Tween t)
		{
			if (t == null || !t.active) return;
			if (t.playing) t.Pause();
			else t.Play();
		}

		public static void Restart(this Tween t, bool includeDelay = true, float changeDelayTo = -1)
		{
			if (t != null) t.DoRestart(includeDelay, changeDelayTo);
		}

		public static void Rewind(this Tween t, bool includeDelay = true)
		{
			if (t != null) t.DoRewind(includeDelay);
		}

		public static void Goto(this Tween t, float to, bool andPlay = false)
		{
			if (t != null) t.DoGoto(to, andPlay);
		}

		public static bool IsActive(this Tween t)
		{
			return t != null && t.active;
		}

		public static bool IsPlaying(this Tween t)
		{
			return t != null && t.active && t.playing;
		}

		public static bool IsComplete(this Tween t)
		{
			return t != null && t.active && t.isComplete;
		}

		public static bool IsBackwards(this Tween t)
		{
			return t != null && t.isBackwards;
		}

		public static int CompletedLoops(this Tween t)
		{
			return t == null ? 0 : t.completedLoops;
		}

		public static float Duration(this Tween t, bool includeLoops = true)
		{
			if (t == null) return 0;
			return includeLoops ? (t.loops < 0 ? float.PositiveInfinity : t.duration * t.loops) : t.duration;
		}

		public static float Elapsed(this Tween t, bool includeLoops = true)
		{
			if (t == null) return 0;
			if (includeLoops || t.duration <= 0) return t.fullPosition;
			return t.isComplete ? t.duration : t.fullPosition - t.completedLoops * t.duration;
		}

		public static float ElapsedPercentage(this Tween t, bool includeLoops = true)
		{
			if (t == null) return 0;
			float d = t.Duration(includeLoops);
			if (d <= 0) return t.isComplete ? 1 : 0;
			if (float.IsInfinity(d)) return 0;
			return t.Elapsed(includeLoops) / d;
		}
	}
}
