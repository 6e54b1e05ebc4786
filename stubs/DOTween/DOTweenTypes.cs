// Stand-in for DOTween (DG.Tweening): delegates and enums (Ease, LoopType, RotateMode) and the ease curves.
using System;

namespace DG.Tweening
{
	public delegate void TweenCallback();
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);

	public enum Ease
	{
		Unset,
		Linear,
		InSine, OutSine, InOutSine,
		InQuad, OutQuad, InOutQuad,
		InCubic, OutCubic, InOutCubic,
		InQuart, OutQuart, InOutQuart,
		InQuint, OutQuint, InOutQuint,
		InExpo, OutExpo, InOutExpo,
		InCirc, OutCirc, InOutCirc,
		InElastic, OutElastic, InOutElastic,
		InBack, OutBack, InOutBack,
		InBounce, OutBounce, InOutBounce,
		Flash, InFlash, OutFlash, InOutFlash,
		INTERNAL_Zero,
		INTERNAL_Custom
	}

	public enum LoopType
	{
		Restart,
		Yoyo,
		Incremental
	}

	public enum RotateMode
	{
		Fast,
		FastBeyond360,
		WorldAxisAdd,
		LocalAxisAdd
	}

	// Ease curves: the polynomial, sine, expo, circ and back families are computed; elastic, bounce and flash fall back to linear.
	internal static class EaseCurves
	{
		public static float Evaluate(Ease ease, float t)
		{
			if (t <= 0) return 0;
			if (t >= 1) return 1;
			switch (ease)
			{
				case Ease.InSine: return 1 - (float)Math.Cos(t * Math.PI / 2);
				case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
				case Ease.InOutSine: return -0.5f * ((float)Math.Cos(Math.PI * t) - 1);
				case Ease.InQuad: return In(t, 2);
				case Ease.OutQuad: return Out(t, 2);
				case Ease.InOutQuad: return InOut(t, 2);
				case Ease.InCubic: return In(t, 3);
				case Ease.OutCubic: return Out(t, 3);
				case Ease.InOutCubic: return InOut(t, 3);
				case Ease.InQuart: return In(t, 4);
				case Ease.OutQuart: return Out(t, 4);
				case Ease.InOutQuart: return InOut(t, 4);
				case Ease.InQuint: return In(t, 5);
				case Ease.OutQuint: return Out(t, 5);
				case Ease.InOutQuint: return InOut(t, 5);
				case Ease.InExpo: return (float)Math.Pow(2, 10 * (t - 1));
				case Ease.OutExpo: return 1 - (float)Math.Pow(2, -10 * t);
				case Ease.InOutExpo: return t < 0.5f ? 0.5f * (float)Math.Pow(2, 20 * t - 10) : 1 - 0.5f * (float)Math.Pow(2, -20 * t + 10);
				case Ease.InCirc: return 1 - (float)Math.Sqrt(1 - t * t);
				case Ease.OutCirc: return (float)Math.Sqrt(1 - (t - 1) * (t - 1));
				case Ease.InOutCirc: return t < 0.5f ? 0.5f * (1 - (float)Math.Sqrt(1 - 4 * t * t)) : 0.5f * ((float)Math.Sqrt(1 - (2 * t - 2) * (2 * t - 2)) + 1);
				case Ease.InBack: return t * t * (2.70158f * t - 1.70158f);
				case Ease.OutBack: { float u = t - 1; return 1 + u * u * (2.70158f * u + 1.70158f); }
				// The in-out back curve here uses InBack's 1.70158 overshoot for both halves.
				// DOTween multiplies its overshoot by 1.525 for InOutBack, so its dip near the
				// start and its overshoot near the end are deeper than this stub's.
				case Ease.InOutBack: return t < 0.5f ? 0.5f * InBack(2 * t) : 0.5f * (1 + (1 - InBack(2 - 2 * t)));
				case Ease.INTERNAL_Zero: return 1;
				default: return t;
			}
		}

		static float InBack(float t) { return t * t * (2.70158f * t - 1.70158f); }
		static float In(float t, int p) { return (float)Math.Pow(t, p); }
		static float Out(float t, int p) { return 1 - (float)Math.Pow(1 - t, p); }
		static float InOut(float t, int p) { return t < 0.5f ? 0.5f * (float)Math.Pow(2 * t, p) : 1 - 0.5f * (float)Math.Pow(2 - 2 * t, p); }
	}
}
