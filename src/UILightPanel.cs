using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Light panel of the page settings: edits the light of the current page.
/// </summary>
public class UILightPanel : MonoBehaviour
{
	[SerializeField] private Button _reinitButton;

	private ModelScene3DLight _light;

	private void Awake()
	{
		_reinitButton.onClick.AddListener(OnClickReinitButton);
	}

	/// <summary>
	/// SetPanel must run before the handlers, which all edit this light.
	/// </summary>
	public void SetPanel(ModelScene3DLight light)
	{
		_light = light;
		_reinitButton.interactable = _light != null;
	}

	/// <summary>
	/// Puts the page light back to its default settings.
	/// </summary>
	public void OnClickReinitButton()
	{
		if (_light == null)
		{
			return;
		}

		_light.ApplyDefaultConfig();
		OnLightChanged();
	}

	/// <summary>
	/// The intensity slider of the light.
	/// </summary>
	public void OnIntensityChanged(float intensity)
	{
		if (_light == null)
		{
			return;
		}

		_light.m_intensity = intensity;
		OnLightChanged();
	}

	private void OnLightChanged()
	{
		_light.ApplyConfig();
		AbstractControler.AbstractInstance.RefreshReflectionProb();
		if (AbstractControler.IsExternalViewerMode)
		{
			ViewExternalViewer.Instance.SetHasModificationCurrentPage(true);
		}
	}
}
