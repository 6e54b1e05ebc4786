/*
 * Holds the camera control scheme (fps, orbit or custom) and reads it from XML. As with the other
 * scene settings, the first instance after ResetDefaultStates becomes the shared default, and
 * later instances copy its control type before parsing overrides it.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
public class ModelSceneControls
{
	#region public enums
	public enum ControlType
	{
		fps,
		orbit,
		custom
	}
	#endregion

	#region public fields
	[XmlElement("ControlType")]
	public ModelSceneControls.ControlType m_controlType = ModelSceneControls.ControlType.orbit;
	#endregion

	#region private static fields
	private static ModelSceneControls defaultState;
	#endregion

	#region public
	public ModelSceneControls()
	{
		if (ModelSceneControls.defaultState == null)
		{
			ModelSceneControls.defaultState = this;
		}
		else
		{
			this.m_controlType = ModelSceneControls.defaultState.m_controlType;
		}
	}

	/// <summary>
	/// Copy constructor
	/// </summary>
	/// <param name="toCopy"></param>
	public ModelSceneControls(ModelSceneControls toCopy)
	{
		this.m_controlType = toCopy.m_controlType;
	}


	/// <summary>
	/// Reset the value defaultValue for get defaultControl
	/// </summary>
	public static void ResetDefaultStates()
	{
		ModelSceneControls.defaultState = null;
	}

	/// <summary>
	/// Parse xml for ModelSceneControls
	/// </summary>
	/// <param name="reader"></param>
	/// <returns></returns>
	public static ModelSceneControls ParseXml(XmlReader reader)
	{
		ModelSceneControls result = new ModelSceneControls();
		int depth = reader.Depth;
		while (reader.Depth == depth)
		{
			reader.Read();
		}
		while (reader.Depth > depth)
		{
			if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement)
			{
				//display a warning if there is a bad tag name
				if (reader.Name == "ControlType")
				{
					// Enum.Parse is case-sensitive here and throws on an unknown name; a numeric
					// string such as "1" also parses, giving orbit.
					result.m_controlType = (ModelSceneControls.ControlType)Enum.Parse(typeof(ModelSceneControls.ControlType), ParseHelper.GetValueAsString(reader));
				}
				else
				{
					Debug.LogWarning("reader.Name not found " + reader.Name);
				}
			}
			reader.Read();
		}
		return result;
	}
	#endregion
}
