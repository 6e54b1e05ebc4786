// Stand-in for DOTween (DG.Tweening): the settings (SetEase, SetLoops, SetRelative, SetAs, Append, Insert) and control (Kill, Pause, Play, Restart, Rewind, IsPlaying) extension methods.
namespace DG.Tweening
{
	public static class TweenSettingsExtensions
	{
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

		public static T SetAs<T>(this T t, TweenParams tweenParams) where T : Tween
		{
			if (t != null && t.active && tweenParams != null) tweenParams.ApplyTo(t);
			return t;
		}

		public static Sequence Append(this Sequence s, Tween t)
		{
			// This stub hands t to AddTween without the check DOTween makes, which warns and
			// leaves the sequence unchanged when the tween is null, inactive or already in a
			// sequence.
			if (s != null && s.active) s.AddTween(s.duration, t, false);
			return s;
		}

		public static Sequence Insert(this Sequence s, float atPosition, Tween t)
		{
			if (s != null && s.active) s.AddTween(atPosition, t, false);
			return s;
		}
	}

	public static class TweenExtensions
	{
		public static void Kill(this Tween t, bool complete = false)
		{
			if (t != null) t.DoKill(complete);
		}

		public static T Pause<T>(this T t) where T : Tween
		{
			if (t != null && t.active && t.playing)
				t.playing = false;
			return t;
		}

		public static T Play<T>(this T t) where T : Tween
		{
			if (t != null && t.active && !t.isComplete && !t.playing)
				t.playing = true;
			return t;
		}

		public static void Restart(this Tween t, bool includeDelay = true, float changeDelayTo = -1)
		{
			if (t != null) t.DoRestart(includeDelay, changeDelayTo);
		}

		public static void Rewind(this Tween t, bool includeDelay = true)
		{
			if (t != null) t.DoRewind(includeDelay);
		}

		public static bool IsPlaying(this Tween t)
		{
			return t != null && t.active && t.playing;
		}
	}
}
