// Stand-in for DOTween's UI module (DG.Tweening.DOTweenModuleUI): DOColor/DOFade on UI graphics.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public static class DOTweenModuleUI
	{
		static Tweener Fade(DOGetter<Color> getColor, DOSetter<Color> setColor, object target, float endValue, float duration)
		{
			DOGetter<float> getter = () => getColor().a;
			DOSetter<float> setter = a =>
			{
				Color c = getColor();
				c.a = a;
				setColor(c);
			};
			Tweener t = DOTween.To(getter, setter, endValue, duration);
			t.target = target;
			return t;
		}

		public static Tweener DOColor(this Graphic target, Color endValue, float duration)
		{
			Tweener t = DOTween.To(() => target.color, x => target.color = x, endValue, duration);
			t.target = target;
			return t;
		}

		public static Tweener DOColor(this Image target, Color endValue, float duration)
		{
			return ((Graphic)target).DOColor(endValue, duration);
		}

		public static Tweener DOFade(this Graphic target, float endValue, float duration)
		{
			return Fade(() => target.color, c => target.color = c, target, endValue, duration);
		}

		public static Tweener DOFade(this Image target, float endValue, float duration)
		{
			return ((Graphic)target).DOFade(endValue, duration);
		}
	}
}
