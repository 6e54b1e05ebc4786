/*
 * Moves and turns a target object in proportion to the animation value, starting from the local
 * pose it had when InitAnim ran. InitAnim stores that pose in _startPosition and _startRotation.
 * ApplyValue adds m_translation and the Euler rotation, both scaled by the value, to that pose.
 * InitAnim must therefore run before ApplyValue, or the offsets start from the zero position and
 * identity rotation.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Moves (and turns) an object: m_translation and m_rotation (Euler angles) are local offsets from
/// the position the object has when the animation starts. XML element &lt;Translate&gt;.
/// </summary>
[Serializable]
public class ModelScene3DTranslateAnimation : ModelScene3DAnimation
{
	[XmlElement("Translation")]
	public Vector3 m_translation = Vector3.zero;

	[XmlElement("Rotation")]
	public Vector3 m_rotation = Vector3.zero;

	private Vector3 _startPosition;
	private Quaternion _startRotation = Quaternion.identity;

	public ModelScene3DTranslateAnimation()
	{
	}

	public ModelScene3DTranslateAnimation(ModelScene3DTranslateAnimation toCopy) : base(toCopy)
	{
		m_translation = toCopy.m_translation;
		m_rotation = toCopy.m_rotation;
	}

	public override AnimationType GetAnimationType()
	{
		return AnimationType.Translate;
	}

	public override ModelScene3DAnimation CreateCopy()
	{
		return new ModelScene3DTranslateAnimation(this);
	}

	public override void InitAnim(GameObject go, AnimationModeToPlay mode)
	{
		base.InitAnim(go, mode);
		// With no target, the stored pose keeps its earlier values: zero and identity for a new
		// instance.
		if (m_GameObject != null)
		{
			_startPosition = m_GameObject.transform.localPosition;
			_startRotation = m_GameObject.transform.localRotation;
		}
	}

	protected override void ApplyValue(GameObject go, float value)
	{
		if (go == null)
		{
			return;
		}
		// Linear in the value. For example, a start of (1, 1, 1), a translation of (2, 0, 0) and a
		// value of 0.5 give (2, 1, 1); a value of 0 gives back the start position.
		go.transform.localPosition = _startPosition + m_translation * value;
		// The value scales the Euler angles before they become a quaternion, so (0, 90, 0) at 0.5
		// turns 45 degrees. Multiplying on the right turns the object around its own local axes,
		// after its start rotation.
		go.transform.localRotation = _startRotation * Quaternion.Euler(m_rotation * value);
	}

	protected override bool ParseTag(XmlReader reader)
	{
		switch (reader.Name)
		{
			case "Translation": m_translation = ParseHelper.GetValueAsVector3(reader); return true;
			case "Rotation": m_rotation = ParseHelper.GetValueAsVector3(reader); return true;
		}
		return false;
	}

	public static ModelScene3DTranslateAnimation ParseXml(XmlReader reader)
	{
		ModelScene3DTranslateAnimation result = new ModelScene3DTranslateAnimation();
		result.ParseChildren(reader);
		return result;
	}
}
