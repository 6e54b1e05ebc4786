// Stand-in for DOTween (DG.Tweening): TweenParams, a set of settings applied to a tween with SetAs (each callback setter replaces the previous one).
using System;
using UnityEngine;

namespace DG.Tweening
{
	public class TweenParams
	{
		internal object id;
		internal object target;
		internal bool? autoKill;
		internal bool isIndependentUpdate;
		internal TweenCallback onStart;
		internal TweenCallback onPlay;
		internal TweenCallback onRewind;
		internal TweenCallback onUpdate;
		internal TweenCallback onStepComplete;
		internal TweenCallback onComplete;
		internal TweenCallback onKill;
		internal Ease? easeType;
		internal bool isRelative;
		internal float delay;
		internal int? loops;
		internal LoopType loopType = DOTween.defaultLoopType;

		public TweenParams Clear()
		{
			id = null;
			target = null;
			autoKill = null;
			isIndependentUpdate = false;
			onStart = onPlay = onRewind = onUpdate = onStepComplete = onComplete = onKill = null;
			easeType = null;
			isRelative = false;
			delay = 0;
			loops = null;
			loopType = DOTween.defaultLoopType;
			return this;
		}

		public TweenParams SetAutoKill(bool autoKillOnCompletion = true) { autoKill = autoKillOnCompletion; return this; }
		public TweenParams SetId(object id) { this.id = id; return this; }
		public TweenParams SetTarget(object target) { this.target = target; return this; }
		public TweenParams SetLoops(int loops, LoopType? loopType = null)
		{
			this.loops = loops == 0 ? 1 : loops;
			if (loopType != null) this.loopType = loopType.Value;
			return this;
		}
		public TweenParams SetEase(Ease ease) { easeType = ease; return this; }
		public TweenParams SetRelative(bool isRelative = true) { this.isRelative = isRelative; return this; }
		public TweenParams SetDelay(float delay) { this.delay = delay; return this; }
		public TweenParams SetUpdate(bool isIndependentUpdate) { this.isIndependentUpdate = isIndependentUpdate; return this; }
		public TweenParams OnStart(TweenCallback action) { onStart = action; return this; }
		public TweenParams OnPlay(TweenCallback action) { onPlay = action; return this; }
		public TweenParams OnRewind(TweenCallback action) { onRewind = action; return this; }
		public TweenParams OnUpdate(TweenCallback action) { onUpdate = action; return this; }
		public TweenParams OnStepComplete(TweenCallback action) { onStepComplete = action; return this; }
		public TweenParams OnComplete(TweenCallback action) { onComplete = action; return this; }
		public TweenParams OnKill(TweenCallback action) { onKill = action; return this; }

		internal void ApplyTo(Tween t)
		{
			if (id != null) t.id = id;
			if (target != null) t.target = target;
			if (autoKill != null) t.autoKill = autoKill.Value;
			if (isIndependentUpdate) t.isIndependentUpdate = true;
			if (onStart != null) t.onStart = onStart;
			if (onPlay != null) t.onPlay = onPlay;
			if (onRewind != null) t.onRewind = onRewind;
			if (onUpdate != null) t.onUpdate = onUpdate;
			if (onStepComplete != null) t.onStepComplete = onStepComplete;
			if (onComplete != null) t.onComplete = onComplete;
			if (onKill != null) t.onKill = onKill;
			if (easeType != null) t.easeType = easeType.Value;
			if (isRelative) t.isRelative = true;
			if (delay > 0)
			{
				t.delay = delay;
				t.delayComplete = false;
			}
			if (loops != null)
			{
				t.loops = loops.Value;
				t.loopType = loopType;
			}
		}
	}
}
