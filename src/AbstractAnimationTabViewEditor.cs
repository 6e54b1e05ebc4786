using UnityEngine;

/// <summary>
/// Base of the tabs of the step editor's animation panel. A tab shows and edits the main value of
/// the current animation group; SetMainValue tells the owner that the value changed.
/// </summary>
public abstract class AbstractAnimationTabViewEditor : MonoBehaviour
{
	/// <summary>
	/// Values edited by the tabs for the objects of one animation group.
	/// </summary>
	public class AnimationGroup
	{
		public Color m_color = Color.white;
	}

	private AnimationGroup _currentGroup;
	private Callback<string> _onMainValueChanged;
	protected bool _isFrozen = false;

	protected AnimationGroup CurrentGroup { get { return _currentGroup; } }

	/// <summary>
	/// onMainValueChanged receives the typed value after the group was updated.
	/// </summary>
	public void SetCurrentGroup(AnimationGroup group, Callback<string> onMainValueChanged = null)
	{
		_currentGroup = group;
		_onMainValueChanged = onMainValueChanged;
		UpdateUI();
	}

	public virtual void UpdateUI()
	{
		if (_currentGroup != null)
		{
			UpdateMainValue();
		}
	}

	public virtual void FreezeTab(bool freeze)
	{
		_isFrozen = freeze;
	}

	protected abstract void UpdateMainValue();

	public virtual void SetMainValue(string f)
	{
		_onMainValueChanged?.Invoke(f);
	}
}
