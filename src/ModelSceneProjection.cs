/*
 * Holds a projection kind and one value used as orthographic size or field of view, applies both
 * to a Unity camera, and reads them from XML. The first instance after ResetDefaultStates is the
 * shared default, which later instances copy before parsing overrides them.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
public class ModelSceneProjection
{
	#region Public enum
	public enum ProjectionType
	{
		perspective,
		orthographique
	}
	#endregion

	#region public fields
	/// <summary>
	/// With no initializer it starts at perspective, the enum's first member.
	/// </summary>
	[XmlElement("ProjectionType")]
	public ModelSceneProjection.ProjectionType m_projectionType;

	/// <summary>
	/// Unity reads this as vertical field of view in degrees in perspective mode, and as half the
	/// view height in world units in orthographic mode.
	/// </summary>
	[XmlElement("Value")]
	public float m_value = 24f;

	#endregion

	#region private static fields
	private static ModelSceneProjection defaultState;
	#endregion

	#region public 
	public ModelSceneProjection()
	{
		if (ModelSceneProjection.defaultState == null)
		{
			ModelSceneProjection.defaultState = this;
			return;
		}
		this.m_projectionType = ModelSceneProjection.defaultState.m_projectionType;
		this.m_value = ModelSceneProjection.defaultState.m_value;
	}

	public ModelSceneProjection(ModelSceneProjection toCopy)
	{
		this.m_projectionType = toCopy.m_projectionType;
		this.m_value = toCopy.m_value;
	}

	public void ConfigureCamera(ref Camera cam)
	{
		// Example: perspective with 24 gives a 24 degree field of view and leaves orthographicSize
		// alone; orthographique with 5 gives a view 10 units high.
		cam.orthographic = (this.m_projectionType == ModelSceneProjection.ProjectionType.orthographique);
		if (cam.orthographic)
		{
			cam.orthographicSize = this.m_value;
			return;
		}
		cam.fieldOfView = this.m_value;
	}

	/// <summary>
	/// Reset the value defaultValue for get defaultProjection
	/// </summary>
	public static void ResetDefaultStates()
	{
		ModelSceneProjection.defaultState = null;
	}

	/// <summary>
	/// Parse xml for ModelSceneProjection
	/// </summary>
	/// <param name="reader"></param>
	/// <returns></returns>
	public static ModelSceneProjection ParseXml(XmlReader reader)
	{
		ModelSceneProjection result = new ModelSceneProjection();
		int depth = reader.Depth;
		while (reader.Depth == depth)
		{
			reader.Read();
		}
		while (reader.Depth > depth)
		{
			if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement)
			{
				switch (reader.Name)
				{
					case "ProjectionType":
						// Enum.Parse needs the exact member name, e.g. "orthographique", and
						// throws for anything else.
						result.m_projectionType = (ModelSceneProjection.ProjectionType)Enum.Parse(typeof(ModelSceneProjection.ProjectionType), ParseHelper.GetValueAsString(reader));
						break;
					case "Value":
						result.m_value = ParseHelper.GetValueAsFloat(reader);
						break;
					default:
						//display a warning if there is a bad tag name
						Debug.LogWarning("reader.Name not found " + reader.Name);
						break;
				}
			}
			reader.Read();
		}
		return result;
	}
	#endregion
}
