using UnityEngine;

/// <summary>
/// Base of the animation players that live in the scene as components (annotation panels...).
/// _cumulatedTime is the time since the animation's own start (its delay excluded); _finalTime is
/// where it ends (negative: it never ends by itself). It either runs by itself (Play) or follows
/// the step timeline (GoToTime).
/// </summary>
public abstract class CustomAbstractAnimation : MonoBehaviour
{
	#region protected fields
	protected float _delay = 0f;
	protected float _duration = 0f;
	protected float _finalTime = 0f;
	protected float _cumulatedTime = 0f;

	protected bool isInit = false;
	protected bool isPlaying = false;

	/// <summary>
	/// Called when the animation reaches its end.
	/// </summary>
	protected Callback _endCallback;
	#endregion

	#region public
	public virtual void InitAnimation()
	{
		_cumulatedTime = 0f;
		_finalTime = _duration;
		isInit = true;
		isPlaying = false;
	}

	public virtual void Play()
	{
		if (!isInit)
		{
			InitAnimation();
		}
		isPlaying = true;
	}

	/// <summary>
	/// Jumps to a time of the step timeline (-1: the end of the animation).
	/// </summary>
	public void GoToTime(float stepTime)
	{
		if (!isInit)
		{
			InitAnimation();
		}
		MoveTo(GetEndTimeValue(stepTime));
	}
	#endregion

	#region protected
	protected virtual void Update()
	{
		if (isInit && isPlaying)
		{
			_cumulatedTime += Time.deltaTime;
			if (_cumulatedTime >= 0f)
			{
				AnimateObject(GetProgress(_cumulatedTime));
			}
			if (_finalTime >= 0f && _cumulatedTime >= _finalTime)
			{
				isPlaying = false;
				MoveToEnd();
				if (_endCallback != null)
				{
					_endCallback();
				}
			}
		}
	}

	protected virtual void MoveToEnd()
	{
		_cumulatedTime = _finalTime;
		AnimateObject(1f, true);
	}

	protected abstract void AnimateObject(float value, bool stop = false);

	/// <summary>
	/// Time of this animation for a time of the step (-1: its end).
	/// </summary>
	protected virtual float GetEndTimeValue(float endTime)
	{
		return endTime == -1f ? _finalTime : endTime - _delay;
	}

	protected virtual void MoveTo(float timeToMoveTo, bool fwd = true)
	{
		_cumulatedTime = timeToMoveTo;
		AnimateObject(GetProgress(timeToMoveTo));
	}

	protected float GetProgress(float time)
	{
		if (_duration <= 0f)
		{
			return time >= 0f ? 1f : 0f;
		}
		return Mathf.Clamp01(time / _duration);
	}
	#endregion
}
