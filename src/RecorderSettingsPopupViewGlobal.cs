/*
 * Edits the recording settings kept on the shared My3DplayerManager instance. Init copies the
 * current width, height, frame rate and output path into the fields and stores the sequence id, so
 * it should run before validation. Validating writes back the accepted values, sets the record
 * flag, closes the popup and opens the preview of that sequence. Cancelling only clears the flag
 * and closes.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Options popup of the MP4 recording of a sequence (Global edition): resolution, frame rate and
/// output folder. Validating opens the preview of the sequence in recording mode.
/// </summary>
public class RecorderSettingsPopupViewGlobal : AbstractWindowView
{
	[SerializeField] private TMP_InputField _widthInputField;
	[SerializeField] private TMP_InputField _heightInputField;
	[SerializeField] private TMP_InputField _fpsInputField;
	[SerializeField] private TMP_InputField _pathInputField;
	[SerializeField] private Button _validateButton;
	[SerializeField] private Button _cancelButton;

	private string _sequenceId = string.Empty;

	private void Awake()
	{
		_validateButton.onClick.AddListener(OnClickValidate);
		_cancelButton.onClick.AddListener(OnClickCancel);
	}

	public void Init(string sequenceId)
	{
		_sequenceId = sequenceId;
		// SetTextWithoutNotify fills the fields without raising their change events.
		_widthInputField.SetTextWithoutNotify(My3DplayerManager.Instance.ResolutionChooseWidth.ToString());
		_heightInputField.SetTextWithoutNotify(My3DplayerManager.Instance.ResolutionChooseHeight.ToString());
		_fpsInputField.SetTextWithoutNotify(My3DplayerManager.Instance.ResolutionChooseFPS.ToString());
		_pathInputField.SetTextWithoutNotify(My3DplayerManager.Instance.PathChoose != null ? My3DplayerManager.Instance.PathChoose : string.Empty);
	}

	/// <summary>
	/// Values that are not positive numbers keep the previous settings.
	/// </summary>
	public void OnClickValidate()
	{
		int value;
		// Each field is checked on its own: width "1920" with frame rate "-5" changes only the
		// width and keeps the previous frame rate.
		if (int.TryParse(_widthInputField.text, out value) && value > 0)
			My3DplayerManager.Instance.ResolutionChooseWidth = value;
		if (int.TryParse(_heightInputField.text, out value) && value > 0)
			My3DplayerManager.Instance.ResolutionChooseHeight = value;
		if (int.TryParse(_fpsInputField.text, out value) && value > 0)
			My3DplayerManager.Instance.ResolutionChooseFPS = value;
		if (!string.IsNullOrEmpty(_pathInputField.text))
			My3DplayerManager.Instance.PathChoose = _pathInputField.text;

		// Set before the preview opens; cancelling clears it again.
		My3DplayerManager.Instance.RecordCurrentSequence = true;
		// Unity's Destroy takes effect after the current frame, so _sequenceId can still be read
		// on the next line.
		Close();
		ControlerGlobal.Instance.OpenPreviewSceneForCurrentPlayerAndSequence(_sequenceId);
	}

	public void OnClickCancel()
	{
		My3DplayerManager.Instance.RecordCurrentSequence = false;
		Close();
	}

	private void Close()
	{
		// Runs the base window's close handling before the popup's object is destroyed.
		OnClickCloseWindow();
		Destroy(gameObject);
	}
}
