/*
 * Runs the recorder footer: the title properties hand the base footer class this view's minimal
 * title texts and animator. Start clones the main camera into a second camera that draws straight
 * to the screen. SetSizeRectTransformTexture later redirects the main camera into a render texture
 * sized to the chosen resolution, shown through a rect of the same size.
 */
using TMPro;
using UnityEngine;
using DG.Tweening;
using EasyUI.PickerWheelUI;
using HTC.UnityPlugin.Pointer3D;
using UnityEngine.UI;
using System;

/// <summary>
/// Recorder ui view manager.
/// </summary>
public class RecorderUIViewPreview : AbstractFooterViewPreview {

	[SerializeField] private Animator _titleMinimalAnimator;

	[SerializeField] private LanguageText _titleMinimalLanguageText;
	[SerializeField] private LanguageText _nextTitleMinimalLanguageText;

	protected override LanguageText _titleLanguageText {
		get {
			return _titleMinimalLanguageText;
		}
	}

	protected override LanguageText _nextTitleLanguageText {
		get {
			return _nextTitleMinimalLanguageText;
		}
	}

	protected override Animator _titleAnimator {
		get {
			return _titleMinimalAnimator;
		}
	}

	[SerializeField] private RectTransform _rectTransformRenderToTexture;

	[SerializeField] private RenderTexture _renderToTextureRecorder;

	[SerializeField] private CanvasScalerCustom _getResolution;

	private Camera _userCameraSee;

	protected override void Start() {
		base.Start();

		_userCameraSee = Instantiate(Camera.main);
		_userCameraSee.transform.position = Vector3.zero;
		_userCameraSee.transform.parent = Camera.main.gameObject.transform.parent;
		_userCameraSee.targetTexture = null;
		// Untagging keeps Camera.main resolving to the original camera, and the listener is
		// removed because Unity warns when more than one AudioListener is active.
		_userCameraSee.tag = "Untagged";
		Destroy(_userCameraSee.GetComponent<AudioListener>());
		// Depth 2 draws this camera after the main camera, which gets depth 1 once it renders to
		// texture.
		_userCameraSee.depth = 2;
	}

	void Update() {

	}

	public void SetCurrentPoi(ModelScenePOI poi, int indexPoi) {
		if (_nextTitleMinimalLanguageText.LanguageID == "")
			_nextTitleMinimalLanguageText.ChangeLanguageText(poi.m_sceneMarkerModel.CheckPOITitle());
		AnimateSwitchTextToNewPoi(poi);
	}

	public void SetSizeRectTransformTexture() {

		float _w = My3DplayerManager.Instance.ResolutionChooseWidth;
		float _h = My3DplayerManager.Instance.ResolutionChooseHeight;
		// Convert.ToInt32 rounds to the nearest integer, so a width of 1280.6 becomes 1281.
		_renderToTextureRecorder.width = Convert.ToInt32(_w);
		_renderToTextureRecorder.height = Convert.ToInt32(_h);
		_rectTransformRenderToTexture.sizeDelta = new Vector2(_w, _h);

		Camera.main.depth = 1;
		Camera.main.targetTexture = _renderToTextureRecorder;
	}
}
