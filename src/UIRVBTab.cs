using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// RGB tab of the colour panel: three 0..255 sliders. Moving one picks the colour through the
/// parent UIColorPanel.
/// </summary>
public class UIRVBTab : MonoBehaviour
{
	[SerializeField]
	private Slider _sliderRed;
	[SerializeField]
	private Slider _sliderGreen;
	[SerializeField]
	private Slider _sliderBlue;

	private Color _color = Color.white;

	private void Awake()
	{
		_sliderRed.onValueChanged.AddListener(delegate { OnSliderValueChanged(); });
		_sliderGreen.onValueChanged.AddListener(delegate { OnSliderValueChanged(); });
		_sliderBlue.onValueChanged.AddListener(delegate { OnSliderValueChanged(); });
	}

	/// <summary>
	/// Shows the colour without raising the sliders' change events.
	/// </summary>
	public void SetTabColor(Color color)
	{
		_color = color;
		SetSlider(_sliderRed, color.r);
		SetSlider(_sliderGreen, color.g);
		SetSlider(_sliderBlue, color.b);
	}

	public void OnSliderValueChanged()
	{
		Color color = new Color(_sliderRed.value / 255f, _sliderGreen.value / 255f, _sliderBlue.value / 255f, _color.a);
		_color = color;
		UIColorPanel colorPanel = GetComponentInParent<UIColorPanel>();
		if (colorPanel != null)
		{
			colorPanel.OnClickColorPresetButton(color);
		}
	}

	private void SetSlider(Slider slider, float channel)
	{
		slider.minValue = 0f;
		slider.maxValue = 255f;
		slider.Set(Mathf.Round(channel * 255f), false);
	}
}
