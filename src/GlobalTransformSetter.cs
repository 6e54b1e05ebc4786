/*
 * Holds the cross-section plane the sequence starts with, on top of what the base setter keeps.
 * The copy constructor and CreateCopy carry both plane values along with the base state. Apply
 * runs the base step, then, only for a non-zero axis, turns on the global CLIP_PLANE shader
 * keyword and sets the plane position and normal. ParseXml fills a new instance from the reader's
 * child tags through ParseTag.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Start state of the whole scene for the sequence: the cross-section plane the first step starts
/// with (axis zero: no cut). XML element &lt;GlobalTransformSetter&gt;.
/// </summary>
[Serializable]
public class GlobalTransformSetter : TransformSetter
{
	[XmlElement("CrossSectionAxis")]
	public Vector3 _crossSectionAxisFwd = Vector3.zero;

	[XmlElement("CrossSectionPosition")]
	public Vector3 _crossSectionPosition = Vector3.zero;

	public GlobalTransformSetter()
	{
	}

	public GlobalTransformSetter(GlobalTransformSetter toCopy) : base(toCopy)
	{
		_crossSectionAxisFwd = toCopy._crossSectionAxisFwd;
		_crossSectionPosition = toCopy._crossSectionPosition;
	}

	public override TransformSetter CreateCopy()
	{
		return new GlobalTransformSetter(this);
	}

	public override void Apply()
	{
		base.Apply();
		// With a zero axis, the keyword and the global plane vectors are left as they were.
		if (_crossSectionAxisFwd != Vector3.zero)
		{
			Shader.EnableKeyword("CLIP_PLANE");
			Shader.SetGlobalVector("_PlanePosition", new Vector4(_crossSectionPosition.x, _crossSectionPosition.y, _crossSectionPosition.z, 0f));
			Shader.SetGlobalVector("_PlaneNormal", new Vector4(_crossSectionAxisFwd.x, _crossSectionAxisFwd.y, _crossSectionAxisFwd.z, 0f));
		}
	}

	/// <summary>
	/// The new keyword hides the base static ParseXml, so calling it through TransformSetter does
	/// not reach this one.
	/// </summary>
	public static new GlobalTransformSetter ParseXml(XmlReader reader)
	{
		GlobalTransformSetter result = new GlobalTransformSetter();
		result.ParseChildren(reader);
		return result;
	}

	/// <summary>
	/// True means the tag was read here; any other tag falls to the base parser.
	/// </summary>
	protected override bool ParseTag(XmlReader reader)
	{
		switch (reader.Name)
		{
			case "CrossSectionAxis": _crossSectionAxisFwd = ParseHelper.GetValueAsVector3(reader); return true;
			case "CrossSectionPosition": _crossSectionPosition = ParseHelper.GetValueAsVector3(reader); return true;
		}
		return base.ParseTag(reader);
	}
}
