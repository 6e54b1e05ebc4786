using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One skybox icon of the environment panel; a click applies its skybox and highlights it.
/// </summary>
public class SkyBoxIconViewEditor : MonoBehaviour
{
	[SerializeField]
	private Button _button;
	[SerializeField]
	private GameObject _backgroundHighLight;

	private string _name = string.Empty;
	private UIEnvironmentPanel _environmentPanel;

	/// <summary>
	/// The skybox name; empty for the "no named skybox" icon.
	/// </summary>
	public string Name { get { return _name; } }

	public void Init(string name, UIEnvironmentPanel environmentPanel)
	{
		_name = name;
		_environmentPanel = environmentPanel;
		gameObject.name = "SkyBox" + name;
		BackgroundHighLightElement(false);
		_button.onClick.RemoveAllListeners();
		_button.onClick.AddListener(OnClickSkyBoxIcon);
	}

	public void BackgroundHighLightElement(bool highLight)
	{
		_backgroundHighLight.SetActive(highLight);
	}

	public void OnClickSkyBoxIcon()
	{
		_environmentPanel.OnClickEnv2DPresetButton(_name);
		_environmentPanel.CheckHighLightElementAndMoveScrollView();
	}
}
