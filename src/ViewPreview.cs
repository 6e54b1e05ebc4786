using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// View of the preview player (and its sandbox VR mode): the projects selection, the sequences
/// selection and the 3D scene interface (header, footers, VR menus, recorder), each created on
/// first use and shown for its scene type.
/// </summary>
public class ViewPreview : AbstractView
{
	#region Singleton
	private static ViewPreview instance;

	/// <summary>
	/// Uses the scene object "View" when there is one, otherwise creates it. Init runs once, when
	/// the instance is resolved.
	/// </summary>
	public static ViewPreview Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject viewGameObject = GameObject.Find("View");
				if (viewGameObject == null)
				{
					viewGameObject = new GameObject("View");
					instance = viewGameObject.AddComponent<ViewPreview>();
				}
				else
				{
					instance = viewGameObject.GetComponent<ViewPreview>();
				}

				if (instance == null)
				{
					Debug.LogError("Can not find ViewPreview in the View GameObject, check the call");
				}
				else
				{
					instance.Init();
				}
			}
			return instance;
		}
	}
	#endregion

	#region Serialized
	[SerializeField] private GameObject _PlayersSelectionPrefab;
	[SerializeField] private GameObject _SequencesSelectionPrefab;
	[SerializeField] private GameObject _SequencePrefab;
	[SerializeField] private GameObject _Header3DPrefab;
	[SerializeField] private GameObject _Footer3DPrefab;
	[SerializeField] private GameObject _FooterHeaderMinimalPrefab;
	[SerializeField] private GameObject _RecorderUIPrefab;
	[SerializeField] private GameObject _UI3DVRPrefab;
	[SerializeField] private GameObject _SecondaryHandMenuPrefab;
	#endregion

	#region Fields
	private PlayersSelectionViewPreview _playersSelectionView;
	private GameObject _sequencesSelectionView;
	private List<SequenceViewPreview> _sequences = new List<SequenceViewPreview>();
	private Header3DViewPreview _header3D;
	private Footer3DViewPreview _footer3D;
	private FooterHeaderMinimalViewPreview _footerHeaderMinimal;
	private RecorderUIViewPreview _recorderUI;
	private UI3DVR _ui3DVR;
	private UISecondaryHandMenu _secondaryHandMenu;

	private bool _isInit = false;
	private bool _isMinimalUI = false;
	private ModelScene.SceneType _currentSceneType = ModelScene.SceneType.PlayersSelection;
	private ModelScenePOI _currentPoi;
	private float _timerCurrentPoi = 0f;
	private float _durationCurrentPoi = 0f;
	#endregion

	#region Init / Update
	public override void Init()
	{
		if (_isInit)
		{
			return;
		}
		_isInit = true;

		base.Init();
		InstantiateCommonPrefab();
	}

	/// <summary>
	/// Follows the playing of the current POI for the progress bars.
	/// </summary>
	protected override void Update()
	{
		base.Update();

		if (_currentSceneType != ModelScene.SceneType.Scene3D || _currentPoi == null || _isLoadingScreen)
		{
			return;
		}

		if (ModelPreview.Instance != null && !ModelPreview.Instance.IsPausedScene())
		{
			_timerCurrentPoi += Time.deltaTime;
		}

		float progress = _durationCurrentPoi > 0f ? Mathf.Clamp01(_timerCurrentPoi / _durationCurrentPoi) : 1f;
		SetProgressBarValue(progress);
	}
	#endregion

	#region Scene types
	/// <summary>
	/// Shows the interface of the scene type and hides the others.
	/// </summary>
	public void ShowPrefabForSceneType(ModelScene.SceneType sceneType)
	{
		_currentSceneType = sceneType;
		_currentPoi = null;

		if (sceneType == ModelScene.SceneType.PlayersSelection)
		{
			GetOrCreatePlayersSelectionView();
		}
		if (sceneType == ModelScene.SceneType.SequencesSelection)
		{
			GetOrCreateSequencesSelectionView();
		}

		ShowHidePlayersSelectionView(sceneType == ModelScene.SceneType.PlayersSelection);
		if (_sequencesSelectionView != null)
		{
			_sequencesSelectionView.SetActive(sceneType == ModelScene.SceneType.SequencesSelection);
		}
		ShowHideScene3DUI(sceneType == ModelScene.SceneType.Scene3D);
	}

	/// <summary>
	/// Fills the projects selection with the local library.
	/// </summary>
	public void SetPlayerSelectionView()
	{
		GetOrCreatePlayersSelectionView().Init();
	}

	public void ShowHidePlayersSelectionView(bool show)
	{
		if (_playersSelectionView != null)
		{
			_playersSelectionView.gameObject.SetActive(show);
		}
		else if (show)
		{
			GetOrCreatePlayersSelectionView().gameObject.SetActive(true);
		}
	}

	public void OpenPlayerInSidePanelVR(ProjectModel project)
	{
		GetOrCreatePlayersSelectionView().OpenPlayerInSidePanelVR(project);
	}

	/// <summary>
	/// One entry per sequence of the player (or manual). POIs without markers can't be shown and
	/// are skipped.
	/// </summary>
	public void SetPlayerAndCreateSequencesInSequencesSelectionView(ModelScenePOI defaultState, List<ModelScenePOI> sequences, bool isManual)
	{
		GameObject container = GetOrCreateSequencesSelectionView();
		DestroyExistingSequences();

		if (sequences == null)
		{
			return;
		}

		for (int i = 0; i < sequences.Count; i++)
		{
			if (sequences[i] == null || sequences[i].m_sceneMarkerModel == null)
			{
				continue;
			}
			SequenceViewPreview sequence = Instantiate(_SequencePrefab, container.transform).GetComponent<SequenceViewPreview>();
			sequence.gameObject.SetActive(true);
			sequence.gameObject.name = "Sequence" + i;
			sequence.SetSequence(sequences[i], i);
			_sequences.Add(sequence);
		}
		// The list is ready: the loading screen of its scene goes.
		ControlerPreview.Instance.HideLoadingScreen();
	}

	/// <summary>
	/// Removes the scene interfaces before another project is opened; they are created again
	/// for its scenes.
	/// </summary>
	public void CleanPrefab()
	{
		DestroyExistingSequences();

		if (_sequencesSelectionView != null) { Destroy(_sequencesSelectionView); _sequencesSelectionView = null; }
		if (_header3D != null) { Destroy(_header3D.gameObject); _header3D = null; }
		if (_footer3D != null) { Destroy(_footer3D.gameObject); _footer3D = null; }
		if (_footerHeaderMinimal != null) { Destroy(_footerHeaderMinimal.gameObject); _footerHeaderMinimal = null; }
		if (_recorderUI != null) { Destroy(_recorderUI.gameObject); _recorderUI = null; }
		if (_ui3DVR != null) { Destroy(_ui3DVR.gameObject); _ui3DVR = null; }

		ShowHidePlayersSelectionView(false);
		_currentPoi = null;
	}
	#endregion

	#region Scene 3D
	/// <summary>
	/// Builds the interface of a sequence: header, footers (full or minimal), VR menus and, when
	/// recording, the recorder view.
	/// </summary>
	public void InitScene3DUI(bool canGoBack, string sequenceId, List<ModelScenePOI> pois)
	{
		if (pois == null)
		{
			pois = new List<ModelScenePOI>();
		}

		if (_header3D == null)
		{
			_header3D = Instantiate(_Header3DPrefab, _canvasTransform).GetComponent<Header3DViewPreview>();
		}
		if (_footer3D == null)
		{
			_footer3D = Instantiate(_Footer3DPrefab, _canvasTransform).GetComponent<Footer3DViewPreview>();
		}
		if (_footerHeaderMinimal == null)
		{
			_footerHeaderMinimal = Instantiate(_FooterHeaderMinimalPrefab, _canvasTransform).GetComponent<FooterHeaderMinimalViewPreview>();
		}
		if (_ui3DVR == null)
		{
			_ui3DVR = Instantiate(_UI3DVRPrefab, _canvasTransform).GetComponent<UI3DVR>();
		}
		if (My3DplayerManager.Instance.RecordCurrentSequence && _recorderUI == null)
		{
			_recorderUI = Instantiate(_RecorderUIPrefab, _canvasTransform).GetComponent<RecorderUIViewPreview>();
			_recorderUI.SetSizeRectTransformTexture();
		}

		_header3D.Init(sequenceId, pois);
		_header3D.ShowHideHomeButton(canGoBack);
		_footer3D.Init(pois);
		_footerHeaderMinimal.Init(pois);
		if (_recorderUI != null)
		{
			_recorderUI.Init(pois);
		}
		_ui3DVR.InitListPOI(pois);

		// The radial menu is carried by the secondary hand of the rig.
		if (_secondaryHandMenu == null)
		{
			_secondaryHandMenu = Instantiate(_SecondaryHandMenuPrefab, VRManager.Instance.VrController.GetSecondaryHand().transform).GetComponent<UISecondaryHandMenu>();
			_secondaryHandMenu.gameObject.SetActive(true);
			_secondaryHandMenu.Init();
		}

		_timerCurrentPoi = 0f;
		ShowHideScene3DUI(_currentSceneType == ModelScene.SceneType.Scene3D);
	}

	/// <summary>
	/// A new POI is shown: every interface follows it and its progress starts again.
	/// </summary>
	public void UpdateViewWithNewIndexPoi(ModelScenePOI poi, int index, bool isPaused)
	{
		_currentPoi = poi;
		_durationCurrentPoi = poi != null && poi.m_scene3DModel != null ? poi.m_scene3DModel.GetDuration(true) : 0f;
		ResetTimerCurrentPoi();

		if (poi == null)
		{
			return;
		}

		_header3D?.UpdateHeaderWithIndexPoi(index);
		_footer3D?.UpdateFooterWithCurrentPoi(poi, index, isPaused, false);
		_footerHeaderMinimal?.UpdateFooterWithCurrentPoi(poi, index, isPaused, false);
		_recorderUI?.SetCurrentPoi(poi, index);

		if (_ui3DVR != null)
		{
			_ui3DVR.SelectPoiInListAsCurrent(index);
			_ui3DVR.InstantiateMedias(poi);
		}

		if (_secondaryHandMenu != null && poi.m_sceneMarkerModel != null)
		{
			_secondaryHandMenu.SetCurrentPOIInfo(poi, index);
		}
	}

	public void ResetTimerCurrentPoi()
	{
		_timerCurrentPoi = 0f;
		SetProgressBarValue(0f);
	}

	/// <summary>
	/// The slideshow button of the 3D interface.
	/// </summary>
	public void OnClickSlideShowButton()
	{
		Messenger.Broadcast("_ON_CLICK_SLIDESHOW_BUTTON_");
	}

	public void UpdateSlideShowStateInfo(bool state)
	{
		_header3D?.UpdateSlideShowStateInfo(state);
	}

	public void UpdateFooterPlayPauseButton(ModelScenePOI poi, bool isPaused, bool isDone)
	{
		if (poi == null)
		{
			return;
		}

		_footer3D?.UpdatePlayPauseButtonFooter(poi, isPaused, isDone);
		_footerHeaderMinimal?.UpdatePlayPauseButtonFooter(poi, isPaused, isDone);

		// The animation is over: the progress bars are full.
		if (isDone)
		{
			_timerCurrentPoi = _durationCurrentPoi;
			SetProgressBarValue(1f);
		}
	}

	/// <summary>
	/// Minimal interface: only the minimal footer is shown over the 3D (creator launch, recording).
	/// </summary>
	public void ActiveMinimalUI()
	{
		_isMinimalUI = true;
		ShowHideScene3DUI(_currentSceneType == ModelScene.SceneType.Scene3D);
	}

	public void SwitchToClassicUI()
	{
		_isMinimalUI = false;
		ShowHideScene3DUI(_currentSceneType == ModelScene.SceneType.Scene3D);
	}

	public void ShowHideUnitMesure(bool show)
	{
		_footer3D?.ShowHideMesureUnit(show);
		_footerHeaderMinimal?.ShowHideMesureUnit(show);
	}

	/// <summary>
	/// The preview has no ruler toggle of its own: the VR menu reads the ruler module state, so
	/// only the footers' measure unit is hidden once the ruler is done.
	/// </summary>
	public void ForceToggleRulerToFalse()
	{
		ShowHideUnitMesure(false);
	}

	/// <summary>
	/// End of the recorded sequence: the recording stops and the player goes back to its menu.
	/// </summary>
	public void EndRecordSession()
	{
		My3DplayerManager.Instance.RecordCurrentSequence = false;
		if (_recorderUI != null)
		{
			Destroy(_recorderUI.gameObject);
			_recorderUI = null;
		}
		ControlerPreview.Instance.BackToMainMenu();
	}
	#endregion

	#region VR menus
	public void OpenCloseMenuMediasVR(bool open)
	{
		_ui3DVR?.OpenCloseMenuMedias(open);
	}

	public void OpenCloseMenuPoisVR(bool open)
	{
		_ui3DVR?.OpenCloseMenuPois(open);
	}

	public void OpenCloseMenuOptionsVR(bool open)
	{
		if (_ui3DVR == null)
		{
			return;
		}
		_ui3DVR.OpenCloseMenuOptions(open);
		// The panel the animator opens holds the VR options; they load the stored values when it shows.
		_ui3DVR.gameObject.GetComponentInChildren<MenuOptionsVR>(true).gameObject.SetActive(open);
	}

	public void CloseAllMenuVR()
	{
		OpenCloseMenuMediasVR(false);
		OpenCloseMenuPoisVR(false);
		OpenCloseMenuOptionsVR(false);
	}

	public void CloseAllMenu()
	{
		CloseAllMenuVR();
		_footer3D?.ClosePoiMenu();
	}

	/// <summary>
	/// Media of a POI marker, shown in the VR media panel by type.
	/// </summary>
	public void OpenVRMedia(string url, ModelSceneMediaMarker.MediaType type)
	{
		if (_ui3DVR == null)
		{
			return;
		}

		OpenCloseMenuMediasVR(true);
		switch (type)
		{
			case ModelSceneMediaMarker.MediaType.Picture:
				_ui3DVR.OpenMediaImageVR(url);
				break;
			case ModelSceneMediaMarker.MediaType.Movie:
			case ModelSceneMediaMarker.MediaType.Audio:
				_ui3DVR.OpenMediaVideoVR(url);
				break;
			case ModelSceneMediaMarker.MediaType.Document:
				_ui3DVR.OpenPDFVR(url);
				break;
		}
	}
	#endregion

	#region Private
	private PlayersSelectionViewPreview GetOrCreatePlayersSelectionView()
	{
		if (_playersSelectionView == null)
		{
			_playersSelectionView = Instantiate(_PlayersSelectionPrefab, _canvasTransform).GetComponent<PlayersSelectionViewPreview>();
			// Below the loading screen and the popups created with the view.
			_playersSelectionView.transform.SetSiblingIndex(0);
		}
		return _playersSelectionView;
	}

	private GameObject GetOrCreateSequencesSelectionView()
	{
		if (_sequencesSelectionView == null)
		{
			_sequencesSelectionView = Instantiate(_SequencesSelectionPrefab, _canvasTransform);
			_sequencesSelectionView.transform.SetSiblingIndex(0);
		}
		return _sequencesSelectionView;
	}

	private void DestroyExistingSequences()
	{
		foreach (SequenceViewPreview sequence in _sequences)
		{
			if (sequence != null)
			{
				Destroy(sequence.gameObject);
			}
		}
		_sequences.Clear();
	}

	private void ShowHideScene3DUI(bool show)
	{
		bool recording = My3DplayerManager.Instance.RecordCurrentSequence;
		if (_header3D != null) _header3D.gameObject.SetActive(show && !_isMinimalUI && !recording);
		if (_footer3D != null) _footer3D.gameObject.SetActive(show && !_isMinimalUI && !recording);
		if (_footerHeaderMinimal != null) _footerHeaderMinimal.gameObject.SetActive(show && (_isMinimalUI || recording));
		if (_recorderUI != null) _recorderUI.gameObject.SetActive(show && recording);
		if (_ui3DVR != null) _ui3DVR.gameObject.SetActive(show);

		if (_secondaryHandMenu != null)
		{
			_secondaryHandMenu.DisplayCurrentPOITextInfo(show);
		}
	}

	private void SetProgressBarValue(float value)
	{
		_header3D?.SetProgressBarValue(value);
		_footer3D?.SetProgressBarValue(value);
		_footerHeaderMinimal?.SetProgressBarValue(value);
		_recorderUI?.SetProgressBarValue(value);
		if (_secondaryHandMenu != null)
		{
			_secondaryHandMenu.SetCurrentPOIProgressBar(value);
		}
	}
	#endregion
}
