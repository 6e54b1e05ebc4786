using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Tooltip of a button or toggle: shown while the pointer is over the element. With
/// showOnlyWhenToggleDisable, it is only shown while the toggle is off.
/// </summary>
public class ShowHideUIOnMouseOver : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
	[SerializeField] private GameObject _toolTip;
	[SerializeField] private Toggle _toggle;

	public bool showOnlyWhenToggleDisable = false;

	private void OnDisable()
	{
		ForceToHideToolTip();
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		if (!showOnlyWhenToggleDisable || !_toggle.isOn)
		{
			_toolTip.SetActive(true);
		}
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		ForceToHideToolTip();
	}

	public void ForceToHideToolTip()
	{
		_toolTip.SetActive(false);
	}
}
