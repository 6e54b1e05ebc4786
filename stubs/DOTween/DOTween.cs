// Stand-in for DOTween (DG.Tweening): the DOTween static entry point (Init, To, Sequence, Kill, KillAll).
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public static class DOTween
	{
		public static void Init()
		{
		}

		public static Sequence Sequence()
		{
			return new Sequence();
		}

		public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			return new TweenerCore<float>(getter, setter, endValue, duration, Lerp.Float, (a, b) => a + b);
		}

		public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
		{
			return new TweenerCore<Vector3>(getter, setter, endValue, duration, Lerp.Vector3, (a, b) => a + b);
		}

		public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
		{
			return new TweenerCore<Color>(getter, setter, endValue, duration, Lerp.Color, (a, b) => a + b);
		}

		// Kills every running tween; returns how many were killed.
		public static int KillAll(bool complete = false)
		{
			List<Tween> all = TweenManager.All();
			foreach (Tween t in all) t.DoKill(complete);
			return all.Count;
		}

		// Kills the tweens whose target is the given object; returns how many were killed.
		public static int Kill(object targetOrId, bool complete = false)
		{
			int count = 0;
			if (targetOrId == null) return 0;
			foreach (Tween t in TweenManager.All())
			{
				if (ReferenceEquals(t.target, targetOrId))
				{
					t.DoKill(complete);
					count++;
				}
			}
			return count;
		}
	}

	internal static class Lerp
	{
		public static float Float(float a, float b, float t) { return a + (b - a) * t; }
		public static Vector3 Vector3(Vector3 a, Vector3 b, float t) { return a + (b - a) * t; }
		public static Color Color(Color a, Color b, float t) { return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t); }
	}
}
