// Stand-in for DOTween (DG.Tweening): shortcut tweens on Transform and Material (DOMove, DOLocalMove*, DORotate, DOLocalRotate, DOColor, DOKill).
using UnityEngine;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		static Tweener Target(Tweener t, object target)
		{
			t.target = target;
			return t;
		}

		static Vector3 Snap(Vector3 v, bool snapping)
		{
			return snapping ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v;
		}

		static Tweener Axis(Transform target, float endValue, float duration, bool snapping, bool local, int axis)
		{
			DOGetter<float> getter = () => (local ? target.localPosition : target.position)[axis];
			DOSetter<float> setter = x =>
			{
				Vector3 p = local ? target.localPosition : target.position;
				p[axis] = snapping ? Mathf.Round(x) : x;
				if (local) target.localPosition = p;
				else target.position = p;
			};
			return Target(DOTween.To(getter, setter, endValue, duration), target);
		}

		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return Target(DOTween.To(() => target.position, x => target.position = Snap(x, snapping), endValue, duration), target);
		}

		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return Target(DOTween.To(() => target.localPosition, x => target.localPosition = Snap(x, snapping), endValue, duration), target);
		}

		public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false) { return Axis(target, endValue, duration, snapping, true, 0); }
		public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) { return Axis(target, endValue, duration, snapping, true, 1); }
		public static Tweener DOLocalMoveZ(this Transform target, float endValue, float duration, bool snapping = false) { return Axis(target, endValue, duration, snapping, true, 2); }

		// Fast: the shortest rotation to the end angles (spherical interpolation); the other modes interpolate the Euler angles as given.
		static Tweener Rotate(Transform target, Vector3 endValue, float duration, RotateMode mode, bool local)
		{
			if (mode == RotateMode.Fast)
			{
				DOGetter<Quaternion> getter = () => local ? target.localRotation : target.rotation;
				DOSetter<Quaternion> setter = q =>
				{
					if (local) target.localRotation = q;
					else target.rotation = q;
				};
				return Target(new TweenerCore<Quaternion>(getter, setter, Quaternion.Euler(endValue), duration, (a, b, t) => Quaternion.Slerp(a, b, t), (a, b) => a * b), target);
			}
			// In both add modes this stub only makes the Euler tween relative: it adds the given
			// angles to the Euler angles read at startup, and DORotate or DOLocalRotate decides
			// world or local space. DOTween instead applies the added rotation about world axes
			// for WorldAxisAdd and about local axes for LocalAxisAdd, whichever method is called.
			bool add = mode == RotateMode.WorldAxisAdd || mode == RotateMode.LocalAxisAdd;
			DOGetter<Vector3> eulerGetter = () => local ? target.localEulerAngles : target.eulerAngles;
			DOSetter<Vector3> eulerSetter = v =>
			{
				if (local) target.localRotation = Quaternion.Euler(v);
				else target.rotation = Quaternion.Euler(v);
			};
			Tweener tweener = new TweenerCore<Vector3>(eulerGetter, eulerSetter, endValue, duration, Lerp.Vector3, (a, b) => a + b);
			if (add) tweener.isRelative = true;
			return Target(tweener, target);
		}

		public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			return Rotate(target, endValue, duration, mode, false);
		}

		public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			return Rotate(target, endValue, duration, mode, true);
		}

		public static Tweener DOColor(this Material target, Color endValue, float duration)
		{
			return Target(DOTween.To(() => target.color, x => target.color = x, endValue, duration), target);
		}

		public static int DOKill(this Material target, bool complete = false)
		{
			return DOTween.Kill(target, complete);
		}
	}
}
