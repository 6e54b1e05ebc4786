using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// One row of the Global edition lists (players, manuals, samples, sequences): a title, a
/// description and a button running the row's action. The row object is named after its title.
/// </summary>
public class ElementRowViewGlobal : MonoBehaviour
{
	[SerializeField] private TextMeshProUGUI _titleText;
	[SerializeField] private TextMeshProUGUI _descriptionText;
	[SerializeField] private Button _button;

	private string _id = string.Empty;

	public string Id { get { return _id; } }

	public void Init(string id, string title, string description, UnityAction onClick)
	{
		_id = id;
		gameObject.name = string.IsNullOrEmpty(title) ? id : title;
		_titleText.SetText(title != null ? title : string.Empty);
		_descriptionText.SetText(description != null ? description : string.Empty);

		_button.onClick.RemoveAllListeners();
		if (onClick != null)
		{
			_button.onClick.AddListener(onClick);
		}
	}
}
