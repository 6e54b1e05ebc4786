using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Property manager of the editor: the side window whose tabs (description, medias, animations,
/// appearance, environment) edit the current step. One tab is open at a time.
/// </summary>
public class PropertyManagerViewEditor : AbstractWindowView
{
	public enum Panel
	{
		Description,
		Media,
		Animation,
		Appearance,
		Environment
	}

	#region Serialized
	[SerializeField] private GameObject _descriptionPanel;
	[SerializeField] private GameObject _mediaPanel;
	[SerializeField] private GameObject _animationPanel;
	[SerializeField] private GameObject _appearancePanel;
	[SerializeField] private GameObject _environmentPanel;
	[SerializeField] private TextMeshProUGUI _stepTitleText;
	[SerializeField] private TextMeshProUGUI _mediasCountText;
	[SerializeField] private Button _playAnimationButton;
	[SerializeField] private Button _stopAnimationButton;
	#endregion

	private Panel _currentPanel = Panel.Description;
	/// <summary>
	/// Index of the selected element in the open tab's list; -1 when none.
	/// </summary>
	private int _currentIndex = -1;
	private bool _isPlayingAnimation = false;

	public Panel CurrentPanel { get { return _currentPanel; } }

	#region Mono
	private void Awake()
	{
		_playAnimationButton.onClick.AddListener(OnClickPlayAnimation);
		_stopAnimationButton.onClick.AddListener(OnClickStopAnimation);
	}

	protected override void Start()
	{
		base.Start();
		Init();
		ShowCurrentPanel();
	}
	#endregion

	#region Public
	public void OpenPanel(Panel panel)
	{
		if (panel != _currentPanel)
		{
			_currentIndex = -1;
		}
		_currentPanel = panel;
		ShowCurrentPanel();
		UpdateCurrentPanel(true);
	}

	/// <summary>
	/// Refreshes the open tab from the current step. Without force, only the texts change.
	/// </summary>
	public void UpdateCurrentPanel(bool force)
	{
		ModelScenePOI step = GetCurrentStep();
		_stepTitleText.SetText(step != null && step.m_id != null ? step.m_id : string.Empty);

		if (force)
		{
			ShowCurrentPanel();
		}

		if (_currentPanel == Panel.Media)
		{
			UpdateMediaPanel();
		}
	}

	public void UpdateMediaPanel()
	{
		ModelScenePOI step = GetCurrentStep();
		int count = step != null && step._medias != null ? step._medias.Count : 0;
		_mediasCountText.SetText(count.ToString());
	}

	public void ResetCurrentIndex()
	{
		_currentIndex = -1;
	}

	public void OnClickPlayAnimation()
	{
		_isPlayingAnimation = true;
		UpdatePlayButtons();
		ControlerEditor.Instance.PlayAnimationCurrentPoi();
	}

	public void OnClickStopAnimation()
	{
		ControlerEditor.Instance.StopAnimation();
		PlayEndAnimation();
	}

	/// <summary>
	/// The step animation ended or was stopped: the play button comes back.
	/// </summary>
	public void PlayEndAnimation()
	{
		_isPlayingAnimation = false;
		UpdatePlayButtons();
	}
	#endregion

	#region Private
	private void ShowCurrentPanel()
	{
		_descriptionPanel.SetActive(_currentPanel == Panel.Description);
		_mediaPanel.SetActive(_currentPanel == Panel.Media);
		_animationPanel.SetActive(_currentPanel == Panel.Animation);
		_appearancePanel.SetActive(_currentPanel == Panel.Appearance);
		_environmentPanel.SetActive(_currentPanel == Panel.Environment);
		UpdatePlayButtons();
	}

	private void UpdatePlayButtons()
	{
		_playAnimationButton.gameObject.SetActive(!_isPlayingAnimation);
		_stopAnimationButton.gameObject.SetActive(_isPlayingAnimation);
	}

	private ModelScenePOI GetCurrentStep()
	{
		if (ModelEditor.Instance == null || ModelEditor.Instance.Scene == null)
		{
			return null;
		}
		return ModelEditor.Instance.Scene.CurrentPOI;
	}
	#endregion
}
