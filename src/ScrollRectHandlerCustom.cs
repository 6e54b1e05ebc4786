using System.Collections;
using UnityEngine;

/// <summary>
/// Scrolls a vertical scroll view so that a row of the content (given by its local y position,
/// rows going down from 0) comes into the middle of the viewport, clamped to the content ends.
/// </summary>
public class ScrollRectHandlerCustom : MonoBehaviour
{
	[SerializeField]
	private RectTransform _content;
	[SerializeField]
	private RectTransform _viewport;
	[SerializeField]
	private float _scrollDuration = 0.2f;

	private float _contentHeight;
	private float _viewportHeight;
	private Coroutine _scrollCoroutine;

	/// <summary>
	/// Reads the content and viewport heights again, after rows were added or removed.
	/// </summary>
	public void RecalculValue()
	{
		_contentHeight = _content.rect.height;
		_viewportHeight = _viewport.rect.height;
	}

	/// <summary>
	/// Scrolls over a short time ("temp") when active, at once otherwise.
	/// </summary>
	public void CalculPosYContentWithTemp(float localPosY)
	{
		RecalculValue();

		float scrollableHeight = Mathf.Max(0f, _contentHeight - _viewportHeight);
		float targetY = Mathf.Clamp(-localPosY - _viewportHeight / 2f, 0f, scrollableHeight);

		if (_scrollCoroutine != null)
		{
			StopCoroutine(_scrollCoroutine);
			_scrollCoroutine = null;
		}

		if (gameObject.activeInHierarchy && _scrollDuration > 0f)
		{
			_scrollCoroutine = StartCoroutine(ScrollCoroutine(targetY));
		}
		else
		{
			SetContentY(targetY);
		}
	}

	private IEnumerator ScrollCoroutine(float targetY)
	{
		float startY = _content.anchoredPosition.y;
		float time = 0f;
		while (time < _scrollDuration)
		{
			time += Time.deltaTime;
			SetContentY(Mathf.Lerp(startY, targetY, time / _scrollDuration));
			yield return null;
		}

		SetContentY(targetY);
		_scrollCoroutine = null;
	}

	private void SetContentY(float y)
	{
		_content.anchoredPosition = new Vector2(_content.anchoredPosition.x, y);
	}
}
