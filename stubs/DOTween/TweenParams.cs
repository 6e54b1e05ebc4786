// Stand-in for DOTween (DG.Tweening): TweenParams, a set of settings (loops, ease, OnComplete) applied to a tween with SetAs.
namespace DG.Tweening
{
	public class TweenParams
	{
		internal TweenCallback onComplete;
		internal Ease? easeType;
		internal int? loops;
		internal LoopType loopType = LoopType.Restart;

		public TweenParams SetLoops(int loops, LoopType? loopType = null)
		{
			this.loops = loops == 0 ? 1 : loops;
			if (loopType != null) this.loopType = loopType.Value;
			return this;
		}
		public TweenParams SetEase(Ease ease) { easeType = ease; return this; }
		public TweenParams OnComplete(TweenCallback action) { onComplete = action; return this; }

		internal void ApplyTo(Tween t)
		{
			if (onComplete != null) t.onComplete = onComplete;
			if (easeType != null) t.easeType = easeType.Value;
			if (loops != null)
			{
				t.loops = loops.Value;
				t.loopType = loopType;
			}
		}
	}
}
