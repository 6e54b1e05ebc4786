using System;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Cross-section (clip plane) moving from m_startPosition to m_finalPosition; the plane normal is
/// m_forwardAxis. The plane is handed to the shaders as the CLIP_PLANE keyword and the global
/// vectors _SectionPoint / _SectionPlane (and _OverrideColor when the section is coloured).
/// XML element &lt;CrossSection&gt;.
/// </summary>
[Serializable]
public class ModelScene3DCrossSectionAnimation : ModelScene3DAnimation
{
	[XmlElement("ForwardAxis")]
	public Vector3 m_forwardAxis = Vector3.right;

	[XmlElement("StartPosition")]
	public Vector3 m_startPosition = Vector3.zero;

	[XmlElement("FinalPosition")]
	public Vector3 m_finalPosition = Vector3.zero;

	[XmlElement("IsInversed")]
	public bool m_isInversed = false;

	[XmlElement("SectionColorEnable")]
	public bool m_sectionColorEnable = false;

	[XmlElement("SectionColor")]
	public Color m_sectionColor = Color.black;

	[XmlElement("SectionOnly")]
	public bool m_sectionOnly = false;

	[XmlElement("ForceGenerateSliceAfterAnim")]
	public bool m_forceGenerateSliceAfterAnim = false;

	public ModelScene3DCrossSectionAnimation()
	{
	}

	public ModelScene3DCrossSectionAnimation(ModelScene3DCrossSectionAnimation toCopy) : base(toCopy)
	{
		m_forwardAxis = toCopy.m_forwardAxis;
		m_startPosition = toCopy.m_startPosition;
		m_finalPosition = toCopy.m_finalPosition;
		m_isInversed = toCopy.m_isInversed;
		m_sectionColorEnable = toCopy.m_sectionColorEnable;
		m_sectionColor = toCopy.m_sectionColor;
		m_sectionOnly = toCopy.m_sectionOnly;
		m_forceGenerateSliceAfterAnim = toCopy.m_forceGenerateSliceAfterAnim;
	}

	public override AnimationType GetAnimationType()
	{
		return AnimationType.CrossSection;
	}

	public override ModelScene3DAnimation CreateCopy()
	{
		return new ModelScene3DCrossSectionAnimation(this);
	}

	/// <summary>
	/// Current position of the plane for a progress value.
	/// </summary>
	private Vector3 GetPositionForValue(float value)
	{
		return Vector3.Lerp(m_startPosition, m_finalPosition, value);
	}

	/// <summary>
	/// Once the slider is let go, the meshes are cut at the final plane at the end of the animation; with
	/// the section only, the shader plane then goes back to the start, so that only the cut shows.
	/// </summary>
	protected override void ApplyValue(GameObject go, float value)
	{
		bool isSliced = m_forceGenerateSliceAfterAnim && value >= 1f;
		Vector3 position = isSliced && m_sectionOnly ? m_startPosition : GetPositionForValue(value);
		Shader.EnableKeyword("CLIP_PLANE");
		Shader.SetGlobalVector("_SectionPoint", position);
		Shader.SetGlobalVector("_SectionPlane", m_forwardAxis);
		Shader.SetGlobalFloat("_useOverrideColor", m_sectionColorEnable ? 1 : 0);
		Shader.SetGlobalColor("_OverrideColor", m_sectionColor);
		if (isSliced)
		{
			AbstractControler.AbstractInstance.SliceOnPlane(m_finalPosition, m_forwardAxis, true, m_sectionColorEnable ? m_sectionColor : (Color?)null);
		}
	}

	public override void Kill()
	{
		base.Kill();
		Shader.DisableKeyword("CLIP_PLANE");
	}

	protected override bool ParseTag(XmlReader reader)
	{
		switch (reader.Name)
		{
			case "ForwardAxis": m_forwardAxis = ParseHelper.GetValueAsVector3(reader); return true;
			case "StartPosition": m_startPosition = ParseHelper.GetValueAsVector3(reader); return true;
			case "FinalPosition": m_finalPosition = ParseHelper.GetValueAsVector3(reader); return true;
			case "IsInversed": m_isInversed = ParseHelper.GetValueAsBool(reader); return true;
			case "SectionColorEnable": m_sectionColorEnable = ParseHelper.GetValueAsBool(reader); return true;
			case "SectionColor": m_sectionColor = ParseHelper.GetValueAsColor(reader); return true;
			case "SectionOnly": m_sectionOnly = ParseHelper.GetValueAsBool(reader); return true;
			case "ForceGenerateSliceAfterAnim": m_forceGenerateSliceAfterAnim = ParseHelper.GetValueAsBool(reader); return true;
		}
		return false;
	}

	public static ModelScene3DCrossSectionAnimation ParseXml(XmlReader reader)
	{
		ModelScene3DCrossSectionAnimation result = new ModelScene3DCrossSectionAnimation();
		result.ParseChildren(reader);
		return result;
	}
}
