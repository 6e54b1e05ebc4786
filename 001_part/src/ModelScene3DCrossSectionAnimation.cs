using System;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Cross-section (clip plane) moving from m_startPosition to m_finalPosition; the plane normal is
/// m_forwardAxis. The plane is handed to the shaders as the CLIP_PLANE keyword and the global
/// vectors _PlanePosition / _PlaneNormal (and _SectionColor when the section is coloured).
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

	protected override void ApplyValue(GameObject go, float value)
	{
		Vector3 position = GetPositionForValue(value);
		Shader.EnableKeyword("CLIP_PLANE");
		Shader.SetGlobalVector("_PlanePosition", new Vector4(position.x, position.y, position.z, 0f));
		Shader.SetGlobalVector("_PlaneNormal", new Vector4(m_forwardAxis.x, m_forwardAxis.y, m_forwardAxis.z, 0f));
		Shader.SetGlobalColor("_SectionColor", m_sectionColorEnable ? m_sectionColor : Color.black);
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
