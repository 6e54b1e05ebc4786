using DG.Tweening;
using TMPro;
using UnityEngine;

public class RecorderUserViewPreview : MonoBehaviour {
	[SerializeField] private RectTransform _rectTransformRenderToTexture;
	private Camera _userCameraSee;

	/// <summary>
	/// Sets up the same untagged, listener-free overlay camera as the recorder view.
	/// </summary>
	private void Start() {
		_userCameraSee = Instantiate(Camera.main);
		_userCameraSee.transform.position = Vector3.zero;
		_userCameraSee.transform.parent = Camera.main.gameObject.transform.parent;
		_userCameraSee.targetTexture = null;
		_userCameraSee.tag = "Untagged";
		Destroy(_userCameraSee.GetComponent<AudioListener>());
		_userCameraSee.depth = 2;



		SetSizeRectTransform();
	}

	/// <summary>
	/// Scales the chosen resolution to fit the screen while keeping its aspect ratio, pinning
	/// whichever side limits the fit. Example: chosen 1280x720 on a 1920x1080 screen has the
	/// same aspect ratio, so height becomes 1080, ratio 1.5, width 1920.
	/// </summary>
	public void SetSizeRectTransform() {
		float _ratio;
		float _w = My3DplayerManager.Instance.ResolutionChooseWidth;
		float _h = My3DplayerManager.Instance.ResolutionChooseHeight;

        // The first two branches cover a resolution smaller than the screen on both axes; the next
        // two cover one larger on both axes, compared by aspect ratio.
        if((float)Screen.width * _h >= (float)Screen.height * _w && My3DplayerManager.Instance.ResolutionChooseWidth < Screen.width && My3DplayerManager.Instance.ResolutionChooseHeight < Screen.height){
            _h = Screen.height;
            _ratio = (float)Screen.height / (float)My3DplayerManager.Instance.ResolutionChooseHeight;
            _w = My3DplayerManager.Instance.ResolutionChooseWidth * _ratio;
        }	
		else if((float)Screen.width * _h < (float)Screen.height * _w && My3DplayerManager.Instance.ResolutionChooseWidth < Screen.width && My3DplayerManager.Instance.ResolutionChooseHeight < Screen.height){
            _w = Screen.width;
            _ratio = (float)Screen.width / (float)My3DplayerManager.Instance.ResolutionChooseWidth;
            _h = My3DplayerManager.Instance.ResolutionChooseHeight * _ratio;
        }
		else if ((float)Screen.width * _h <= (float)Screen.height * _w && My3DplayerManager.Instance.ResolutionChooseWidth > Screen.width && My3DplayerManager.Instance.ResolutionChooseHeight > Screen.height) {
			_w = Screen.width;
			_ratio = (float)Screen.width / (float)My3DplayerManager.Instance.ResolutionChooseWidth;
			_h = My3DplayerManager.Instance.ResolutionChooseHeight * _ratio;

		}
		else if ((float)Screen.width * _h > (float)Screen.height * _w && My3DplayerManager.Instance.ResolutionChooseWidth > Screen.width && My3DplayerManager.Instance.ResolutionChooseHeight > Screen.height) {
			_h = Screen.height;
			_ratio = (float)Screen.height / (float)My3DplayerManager.Instance.ResolutionChooseHeight;
			_w = My3DplayerManager.Instance.ResolutionChooseWidth * _ratio;
		}
		else if (My3DplayerManager.Instance.ResolutionChooseWidth > Screen.width && My3DplayerManager.Instance.ResolutionChooseHeight < Screen.height) {
			_w = Screen.width;
			_ratio = (float)Screen.width / (float)My3DplayerManager.Instance.ResolutionChooseWidth;
			_h = My3DplayerManager.Instance.ResolutionChooseHeight * _ratio;
		}
		else if (My3DplayerManager.Instance.ResolutionChooseWidth < Screen.width && My3DplayerManager.Instance.ResolutionChooseHeight > Screen.height) {
			_h = Screen.height;
			_ratio = (float)Screen.height / (float)My3DplayerManager.Instance.ResolutionChooseHeight;
			_w = My3DplayerManager.Instance.ResolutionChooseWidth * _ratio;
		}


		// When no branch matches, such as a side equal to the screen, the chosen
		// resolution is used unscaled.
		_rectTransformRenderToTexture.sizeDelta = new Vector2(_w, _h);
	}
}
