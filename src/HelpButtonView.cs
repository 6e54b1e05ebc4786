using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Help button of a page: opens the help popup of its page. The HelpPage names match the prefabs
/// "Interface/Prefabs/Common/Help/Help&lt;HelpPage&gt;".
/// </summary>
public class HelpButtonView : MonoBehaviour
{
	public enum HelpPage
	{
		GlobalSequencesInputFieldPage
	}

	[SerializeField]
	private HelpPage _page;
	[SerializeField]
	private Button _button;

	private void Awake()
	{
		_button.onClick.AddListener(OnClickHelpButton);
	}

	public void OnClickHelpButton()
	{
		AbstractView.AbstractInstance.InstantiateHelpPopup(_page);
	}
}
