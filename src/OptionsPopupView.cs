using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Options window of the 3D views: edges, performance mode and anti-aliasing. The toggles show the
/// stored settings when the window opens and apply through the controller when changed.
/// </summary>
public class OptionsPopupView : AbstractWindowView
{
	[SerializeField]
	private Toggle _toggleShowEdge;
	[SerializeField]
	private Toggle _togglePerformance;
	[SerializeField]
	private Toggle _toggleAntiAliasing;

	private void Awake()
	{
		_toggleShowEdge.onValueChanged.AddListener(OnClickShowEdge);
		_togglePerformance.onValueChanged.AddListener(OnClickPerformance);
		_toggleAntiAliasing.onValueChanged.AddListener(OnClickAntiAliasing);
	}

	public override void OnClickOpenWindow()
	{
		base.OnClickOpenWindow();

		// Set without callbacks, so opening the window changes nothing.
		_toggleShowEdge.Set(My3DplayerManager.Instance.ShowEdge, false);
		_togglePerformance.Set(My3DplayerManager.Instance.PerformanceSettings, false);
		_toggleAntiAliasing.Set(My3DplayerManager.Instance.AntiAliasinSettings, false);

		gameObject.SetActive(true);
	}

	public override void OnClickCloseWindow()
	{
		base.OnClickCloseWindow();
		gameObject.SetActive(false);
	}

	public void OnClickShowEdge(bool show)
	{
		AbstractControler.AbstractInstance.ShowHideEdge(show);
	}

	public void OnClickPerformance(bool value)
	{
		AbstractControler.AbstractInstance.SetPerformanceSetting(value);
	}

	public void OnClickAntiAliasing(bool value)
	{
		AbstractControler.AbstractInstance.SetAntiAliasingSetting(value);
	}
}
