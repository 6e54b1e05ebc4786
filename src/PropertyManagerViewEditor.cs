using System.Collections.Generic;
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
	[SerializeField] private GameObject _mediaPrefab;
	[SerializeField] private TextMeshProUGUI _annotationsCountText;
	[SerializeField] private Button _playAnimationButton;
	[SerializeField] private Button _stopAnimationButton;
	[SerializeField] private Button _pauseAnimationButton;
	[SerializeField] private AlphaAnimationTabViewEditor _alphaTab;
	#endregion

	private Panel _currentPanel = Panel.Description;
	/// <summary>
	/// Index of the selected element in the open tab's list; -1 when none.
	/// </summary>
	private int _currentIndex = -1;
	private bool _isPlayingAnimation = false;
	private bool _isPausedAnimation = false;
	private List<MediaViewElement> _mediaRows = new List<MediaViewElement>();
	private AbstractAnimationTabViewEditor.AnimationGroup _animationGroup = new AbstractAnimationTabViewEditor.AnimationGroup();
	/// <summary>
	/// Where the parts of the animation selection were before their last move.
	/// </summary>
	private Dictionary<Transform, Vector3> _partsPositions = new Dictionary<Transform, Vector3>();

	public Panel CurrentPanel { get { return _currentPanel; } }

	#region Mono
	private void Awake()
	{
		_playAnimationButton.onClick.AddListener(OnClickPlayAnimation);
		_stopAnimationButton.onClick.AddListener(OnClickStopAnimation);
		_pauseAnimationButton.onClick.AddListener(OnClickPauseAnimation);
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
		_annotationsCountText.SetText(step != null ? step.m_scene3DModel._annotations.Count.ToString() : string.Empty);

		if (force)
		{
			ShowCurrentPanel();
		}

		if (_currentPanel == Panel.Media)
		{
			UpdateMediaPanel();
		}
	}

	/// <summary>
	/// The medias of the step: their count and a row for each.
	/// </summary>
	public void UpdateMediaPanel()
	{
		ModelScenePOI step = GetCurrentStep();
		int count = step != null && step._medias != null ? step._medias.Count : 0;
		_mediasCountText.SetText(count.ToString());
		_mediaRows.ForEach(row => Destroy(row.gameObject));
		_mediaRows.Clear();
		for (int i = 0; i < count; i++)
		{
			MediaViewElement row = Instantiate(_mediaPrefab, _mediaPanel.transform).GetComponent<MediaViewElement>();
			row.Init(step._medias[i]);
			_mediaRows.Add(row);
		}
	}

	/// <summary>
	/// The remove button of a media row.
	/// </summary>
	public void OnClickRemoveMedia(int index)
	{
		ModelEditor.Instance.RemoveMediaInCurrentPoi(GetCurrentStep()._medias[index].m_mediaId);
	}

	/// <summary>
	/// A new annotation of the step, created on the back end.
	/// </summary>
	public void OnClickAddAnnotation()
	{
		GlobalModelManager.Instance.CreateEmptyAnnotationForCurrentPlayer(GetCurrentStep().m_id, annotation =>
		{
			ModelEditor.Instance.AddNewAnnotationToCurrentPOI(annotation);
			UpdateCurrentPanel(false);
		});
	}

	/// <summary>
	/// The remove button of an annotation of the step, deleted on the back end too.
	/// </summary>
	public void OnClickRemoveAnnotation(int index)
	{
		string annotationId = GetCurrentStep().m_scene3DModel._annotations[index].id.ToString();
		GlobalModelManager.Instance.DeleteAnnotation(GetCurrentStep().m_id, annotationId);
		ModelEditor.Instance.RemoveAnnotationFromCurrentPOI(annotationId);
		UpdateCurrentPanel(false);
	}

	public void ResetCurrentIndex()
	{
		_currentIndex = -1;
	}

	public void OnClickPlayAnimation()
	{
		_isPlayingAnimation = true;
		_isPausedAnimation = false;
		UpdatePlayButtons();
		ControlerEditor.Instance.PlayAnimationCurrentPoi();
	}

	public void OnClickStopAnimation()
	{
		ControlerEditor.Instance.StopAnimation();
		PlayEndAnimation();
	}

	/// <summary>
	/// Pauses the playing step animation, or lets it go on.
	/// </summary>
	public void OnClickPauseAnimation()
	{
		_isPausedAnimation = !_isPausedAnimation;
		if (_isPausedAnimation)
		{
			ModelEditor.Instance.PauseAnimation();
		}
		else
		{
			ModelEditor.Instance.UnPauseAnimation();
		}
	}

	/// <summary>
	/// The step animation ended or was stopped: the play button comes back.
	/// </summary>
	public void PlayEndAnimation()
	{
		_isPlayingAnimation = false;
		_isPausedAnimation = false;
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
		_alphaTab.gameObject.SetActive(_currentPanel == Panel.Animation);
		UpdatePlayButtons();
		if (_currentPanel == Panel.Animation)
		{
			InitAnimationPanel();
		}
		else
		{
			AbstractView.AbstractInstance.DisableGizmo();
		}
		// the appearance panel sets the assembly transform, the environment panel the skybox and
		// the light of the default state
		if (_currentPanel == Panel.Appearance)
		{
			_appearancePanel.GetComponent<UITransformPanel>().InitPanel();
		}
		else if (_currentPanel == Panel.Environment)
		{
			_environmentPanel.GetComponent<UIEnvironmentPanel>().SetPanel(ControlerEditor.Instance.GetModelCamera());
			_environmentPanel.GetComponent<UILightPanel>().SetPanel(ControlerEditor.Instance.GetDefaultStateModelLight());
		}
	}

	private void UpdatePlayButtons()
	{
		_playAnimationButton.gameObject.SetActive(!_isPlayingAnimation);
		_stopAnimationButton.gameObject.SetActive(_isPlayingAnimation);
		_pauseAnimationButton.gameObject.SetActive(_isPlayingAnimation);
	}

	/// <summary>
	/// The animation panel acts on the parts of the animation selection: the alpha tab sets their
	/// transparency and the transform gizmo moves them, and both become animations of the step.
	/// </summary>
	private void InitAnimationPanel()
	{
		List<Object3DElement> parts = ControlerEditor.Instance.AnimationSelectedObjects.m_selection;
		_animationGroup.m_color = parts.Count > 0 ? ((Object3DElementEditor)parts[0]).GetHighlightColor() : Color.white;
		_alphaTab.SetCurrentGroup(_animationGroup, OnAnimationGroupChanged);
		_partsPositions.Clear();
		parts.ForEach(part => _partsPositions[part.GetGameObject().transform] = part.GetGameObject().transform.localPosition);
		ViewEditor.Instance.EnableGizmoOnParts(parts.ConvertAll(part => part.GetGameObject()), OnPartsMoved);
	}

	private void OnAnimationGroupChanged(string value)
	{
		foreach (Object3DElementEditor part in ControlerEditor.Instance.AnimationSelectedObjects.m_selection)
		{
			part.SetMaterialedColor(_animationGroup.m_color, true);
			ModelEditor.Instance.UpdateModelSceneData(part, Object3DElement.ObjectParam.material);
		}
	}

	/// <summary>
	/// Each moved part gets (or extends) a move animation in the step, from where it was to where it is.
	/// </summary>
	private void OnPartsMoved()
	{
		List<ModelScene3DAnimation> animations = new List<ModelScene3DAnimation>(GetCurrentStep().m_scene3DModel.m_animations);
		foreach (Transform part in ViewEditor.Instance.GetTransformGizmoCurrentTragets())
		{
			string name = ModelScene3D.GetRecursiveNamePath(part.gameObject);
			ModelScene3DTranslateAnimation move = (ModelScene3DTranslateAnimation)animations.Find(a => a is ModelScene3DTranslateAnimation && a.m_hashNameObject == Animator.StringToHash(name));
			Vector3 from = _partsPositions[part];
			if (move == null)
			{
				move = new ModelScene3DTranslateAnimation();
				move.SetHashIdAndSceneObjectFullName(name);
				Vector3 to = part.localPosition;
				part.localPosition = from;
				move.InitAnim(part.gameObject, ModelScene3DAnimation.AnimationModeToPlay.normal);
				part.localPosition = to;
				animations.Add(move);
			}
			move.m_translation += part.localPosition - from;
			_partsPositions[part] = part.localPosition;
		}
		ControlerEditor.Instance.UpdateAnimations(animations);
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
