using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// First / previous / next / last buttons under a list; the owner gives the four actions and the
/// list state decides which buttons can be clicked.
/// </summary>
public class UINavigationButton : MonoBehaviour
{
	[SerializeField]
	private Button _firstButton;
	[SerializeField]
	private Button _previousButton;
	[SerializeField]
	private Button _nextButton;
	[SerializeField]
	private Button _lastButton;

	/// <summary>
	/// Replaces the actions of the four buttons.
	/// </summary>
	public void InitCallBack(Callback first, Callback previous, Callback next, Callback last)
	{
		SetButtonCallback(_firstButton, first);
		SetButtonCallback(_previousButton, previous);
		SetButtonCallback(_nextButton, next);
		SetButtonCallback(_lastButton, last);
	}

	/// <summary>
	/// First/previous need an element before currentIndex, next/last one after it. Nothing is
	/// clickable while the list holds minimumCount elements or fewer.
	/// </summary>
	public void CheckButtonIsInteractable(int count, int currentIndex, int minimumCount = 0)
	{
		bool canNavigate = count > minimumCount;
		_firstButton.interactable = canNavigate && currentIndex > 0;
		_previousButton.interactable = canNavigate && currentIndex > 0;
		_nextButton.interactable = canNavigate && currentIndex < count - 1;
		_lastButton.interactable = canNavigate && currentIndex < count - 1;
	}

	private void SetButtonCallback(Button button, Callback callback)
	{
		button.onClick.RemoveAllListeners();
		if (callback != null)
		{
			button.onClick.AddListener(() => callback());
		}
	}
}
