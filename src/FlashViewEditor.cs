using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// White flash shown when a screenshot is taken: it covers the 3D area between the given insets,
/// fades out, then destroys itself.
/// </summary>
public class FlashViewEditor : MonoBehaviour
{
	[SerializeField]
	private Image _flashImage;
	[SerializeField]
	private float _duration = 0.5f;

	/// <summary>
	/// Insets in canvas units from the left, right, bottom and top screen edges.
	/// </summary>
	public void Init(float left, float right, float bottom, float top)
	{
		RectTransform rectTransform = GetComponent<RectTransform>();
		rectTransform.anchorMin = Vector2.zero;
		rectTransform.anchorMax = Vector2.one;
		rectTransform.offsetMin = new Vector2(left, bottom);
		rectTransform.offsetMax = new Vector2(-right, -top);

		StartCoroutine(FadeOutCoroutine());
	}

	private IEnumerator FadeOutCoroutine()
	{
		Color color = _flashImage.color;
		float time = 0f;
		while (time < _duration)
		{
			time += Time.deltaTime;
			_flashImage.color = new Color(color.r, color.g, color.b, Mathf.Lerp(1f, 0f, time / _duration));
			yield return null;
		}

		Destroy(gameObject);
	}
}
