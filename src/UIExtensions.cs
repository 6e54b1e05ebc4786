using TMPro;
using UnityEngine.UI;

/// <summary>
/// Set helpers for UI controls: change the value and, unless sendCallback is false, raise the
/// control's change event the same way a user edit would.
/// </summary>
public static class UIExtensions
{
	public static void Set(this Toggle toggle, bool value, bool sendCallback = true)
	{
		if (sendCallback)
		{
			toggle.isOn = value;
		}
		else
		{
			toggle.SetIsOnWithoutNotify(value);
		}
	}

	public static void Set(this Slider slider, float value, bool sendCallback = true)
	{
		if (sendCallback)
		{
			slider.value = value;
		}
		else
		{
			slider.SetValueWithoutNotify(value);
		}
	}

	public static void Set(this TMP_InputField inputField, string value, bool sendCallback = true)
	{
		if (sendCallback)
		{
			inputField.text = value;
		}
		else
		{
			inputField.SetTextWithoutNotify(value);
		}
	}
}
