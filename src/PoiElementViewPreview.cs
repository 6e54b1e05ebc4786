/*
 * Shows one point of interest as a numbered, titled button whose selection toggles a set of
 * highlight objects, and reports clicks by broadcasting the point's id before closing all menus.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class PoiElementViewPreview : MonoBehaviour {

	[SerializeField] private TextMeshProUGUI _number;
	[SerializeField] private TextMeshProUGUI _title;
	[SerializeField] private List<GameObject> _selectedGameObjects;

	string _id;
	private bool _isSelected;
	public bool IsSelected {  get { return _isSelected; } }

	public void InitPoi(ModelScenePOI poi, bool isSelected = false, int number = 0) {
		_id = poi.m_id;
		_title.GetComponent<LanguageText>().ChangeLanguageText(poi.m_sceneMarkerModel.CheckPOITitle());
		// The number is zero-based, so 0 displays as 1.
		_number.text = (number +1).ToString();
		if (isSelected) {
			SelectUnSelectPoi();
		}
	}

	public void SelectUnSelectPoi(bool select = true) {

		// Objects are toggled only when the state changes, so repeated calls with the same value
		// do nothing visible.
		if(_isSelected != select) {
			foreach (var go in _selectedGameObjects) {
				go.SetActive(select);
			}
		}
		_isSelected = select;
	}

	#region CLICK
	public void OnClickPoi() {
		Messenger.Broadcast("_ON_CLICK_POI_BUTTON_", _id);
		ViewPreview.Instance.CloseAllMenu();
	}
	#endregion

}
