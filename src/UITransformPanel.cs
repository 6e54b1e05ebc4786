/*
 * Mirrors the local transform of the first child of the scene objects root in seven text fields
 * and writes each edit back. Every field's end of edit goes to OnEndEditValue, which rebuilds
 * position, orientation and uniform scale from all seven fields at once, applies them to that
 * child and records them in the current page or the default state. InitPanel fills the fields;
 * OnExitTransformPanel recomputes the model limits afterwards.
 */
using System.Globalization;
using TMPro;
using UnityEngine;

/// <summary>
/// Transform panel of the page settings: position, orientation and scale of the whole assembly in
/// the current page.
/// </summary>
public class UITransformPanel : MonoBehaviour
{
	[SerializeField] private TMP_InputField _positionXInputField;
	[SerializeField] private TMP_InputField _positionYInputField;
	[SerializeField] private TMP_InputField _positionZInputField;
	[SerializeField] private TMP_InputField _rotationXInputField;
	[SerializeField] private TMP_InputField _rotationYInputField;
	[SerializeField] private TMP_InputField _rotationZInputField;
	/// <summary>
	/// One field holds the scale of all three axes; InitPanel shows only the x scale.
	/// </summary>
	[SerializeField] private TMP_InputField _scaleInputField;

	private void Awake()
	{
		// All fields share one handler, so editing one field also rereads the other six.
		_positionXInputField.onEndEdit.AddListener(OnEndEditValue);
		_positionYInputField.onEndEdit.AddListener(OnEndEditValue);
		_positionZInputField.onEndEdit.AddListener(OnEndEditValue);
		_rotationXInputField.onEndEdit.AddListener(OnEndEditValue);
		_rotationYInputField.onEndEdit.AddListener(OnEndEditValue);
		_rotationZInputField.onEndEdit.AddListener(OnEndEditValue);
		_scaleInputField.onEndEdit.AddListener(OnEndEditValue);
	}

	/// <summary>
	/// Shows the assembly transform of the current page.
	/// </summary>
	public void InitPanel()
	{
		Transform assembly = GetAssemblyTransform();
		if (assembly == null)
		{
			return;
		}

		SetField(_positionXInputField, assembly.localPosition.x);
		SetField(_positionYInputField, assembly.localPosition.y);
		SetField(_positionZInputField, assembly.localPosition.z);
		// Unity reports local Euler angles in the 0 to 360 range, so an entered -90 can show again
		// as 270.
		SetField(_rotationXInputField, assembly.localEulerAngles.x);
		SetField(_rotationYInputField, assembly.localEulerAngles.y);
		SetField(_rotationZInputField, assembly.localEulerAngles.z);
		SetField(_scaleInputField, assembly.localScale.x);
	}

	/// <summary>
	/// Leaving the panel: the model limits follow the new assembly transform.
	/// </summary>
	public void OnExitTransformPanel()
	{
		if (AbstractControler.AbstractInstance.IsModelSceneNotNull())
		{
			AbstractControler.AbstractInstance.ComputeModelLimits();
		}
	}

	public void OnEndEditValue(string value)
	{
		Transform assembly = GetAssemblyTransform();
		if (assembly == null)
		{
			return;
		}

		// A field that does not parse keeps the current value of its coordinate: "abc" in X leaves
		// localPosition.x unchanged.
		Vector3 position = new Vector3(ReadField(_positionXInputField, assembly.localPosition.x), ReadField(_positionYInputField, assembly.localPosition.y), ReadField(_positionZInputField, assembly.localPosition.z));
		Vector3 orientation = new Vector3(ReadField(_rotationXInputField, assembly.localEulerAngles.x), ReadField(_rotationYInputField, assembly.localEulerAngles.y), ReadField(_rotationZInputField, assembly.localEulerAngles.z));
		float scaleValue = ReadField(_scaleInputField, assembly.localScale.x);
		// A zero or negative scale is refused and the current x scale is kept: typing -2 while the
		// scale is 1.5 gives (1.5, 1.5, 1.5).
		if (scaleValue <= 0f)
		{
			scaleValue = assembly.localScale.x;
		}
		Vector3 scale = Vector3.one * scaleValue;

		assembly.localPosition = position;
		assembly.localEulerAngles = orientation;
		assembly.localScale = scale;

		// Outside external viewer mode, or without a scene, page is null and only the model viewer
		// branch can store the change.
		ModelScenePOI page = AbstractControler.IsExternalViewerMode && ModelExternalViewer.Instance != null && ModelExternalViewer.Instance.Scene != null ? ModelExternalViewer.Instance.Scene.CurrentPOI : null;
		if (page != null)
		{
			page.m_scene3DModel.SetTransformAssembly(position, orientation, scale);
			ViewExternalViewer.Instance.SetHasModificationCurrentPage(true);
		}
		else if (AbstractControler.IsModelViewerMode)
		{
			ModelEditor.Instance.SetTransformAssemblyInDefaultState(position, orientation, scale);
		}
	}

	private Transform GetAssemblyTransform()
	{
		// Returns null when the root is missing or empty, and InitPanel and OnEndEditValue then do
		// nothing.
		if (ModelScene3D.SceneObjects == null || ModelScene3D.SceneObjects.transform.childCount == 0)
		{
			return null;
		}
		return ModelScene3D.SceneObjects.transform.GetChild(0);
	}

	private void SetField(TMP_InputField field, float value)
	{
		// Uses the invariant culture with at most three decimals, so 1.23456 shows as "1.235" and
		// ReadField parses it back with the same culture.
		field.SetTextWithoutNotify(value.ToString("0.###", CultureInfo.InvariantCulture));
	}

	private float ReadField(TMP_InputField field, float defaultValue)
	{
		float value;
		if (float.TryParse(field.text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
		{
			return value;
		}
		return defaultValue;
	}
}
