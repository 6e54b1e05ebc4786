/*
 * Stores one saved camera viewpoint: identifiers, camera position and zoom, target name and
 * position, a 2D offset and the screen aspect ratio it was captured at.
 * UpdateWithCameraCurrentPositionAndTarget fills it from the live camera through CameraManager,
 * the copy constructor duplicates it, and ParseXml reads it from a Position element.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
public class ModelSceneCameraPosition
{
	#region Publics fields
	[XmlElement("id")]
	public string m_id = "";

	[XmlElement("Lid")]
	public string m_lId = "";

	[XmlElement("CameraPosition")]
	public Vector3 m_cameraPosition = new Vector3(0f, 0f, 0f);

	[XmlElement("CameraZoom")]
	public float m_cameraZoom = 0;

	[XmlElement("TargetName")]
	public string m_targetObjectName = "";

	[XmlElement("TargetPosition")]
	public Vector3 m_targetPosition = Vector3.zero;

	/// <summary>
	/// Vector3.zero converts implicitly to Vector2, dropping the z component.
	/// </summary>
	[XmlElement("Offset")]
	public Vector2 m_offset = Vector3.zero;

	/// <summary>
	/// Stays -1 until a capture stores Camera.main.aspect, e.g. about 1.778 for a 1920 by 1080
	/// view.
	/// </summary>
	[XmlElement("RatioScreen")]
	public float m_ratio = -1f;

	#endregion

	#region Public

	/// <summary>
	/// Constructor
	/// </summary>
	public ModelSceneCameraPosition()
	{
	}

	/// <summary>
	/// Copy constructor
	/// </summary>
	/// <param name="toCopy"></param>
	public ModelSceneCameraPosition(ModelSceneCameraPosition toCopy)
	{
		this.m_id = toCopy.m_id;
		this.m_lId = toCopy.m_lId;
		// Vectors are structs, so assignment copies them; the strings are shared but immutable.
		this.m_cameraPosition = toCopy.m_cameraPosition;
		this.m_cameraZoom = toCopy.m_cameraZoom;
		this.m_targetObjectName = toCopy.m_targetObjectName;
		this.m_targetPosition = toCopy.m_targetPosition;
		this.m_offset = toCopy.m_offset;
		this.m_ratio = toCopy.m_ratio;
	}

	/// <summary>
	/// Update informations of position
	/// </summary>
	public void UpdateWithCameraCurrentPositionAndTarget()
	{
		// Only position, zoom, target position and ratio are captured; the ids, target name and
		// offset keep their values.
		this.m_cameraPosition = CameraManager.Instance.GetCamRelativePos();
		this.m_cameraZoom = CameraManager.Instance.GetCamRelativeZoom();
		this.m_targetPosition = CameraManager.Instance.GetTgtPos();
		this.m_ratio = Camera.main.aspect;
	}

	/// <summary>
	/// Parse xml for ModelSceneCameraPosition
	/// </summary>
	/// <param name="reader"></param>
	/// <returns></returns>
	public static ModelSceneCameraPosition ParseXml(XmlReader reader)
	{
		// This type has no shared default, so elements missing from the XML keep the field
		// initializers' values.
		ModelSceneCameraPosition result = new ModelSceneCameraPosition();
		int depth = reader.Depth;
		while (reader.Depth == depth)
		{
			reader.Read();
		}
		while (reader.Depth > depth)
		{
			// Empty elements are skipped and keep their current value.
			if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement)
			{
				switch (reader.Name)
				{
					case "id":
						result.m_id = ParseHelper.GetValueAsString(reader);
						break;
					case "Lid":
						result.m_lId = ParseHelper.GetValueAsString(reader);
						break;
					case "CameraPosition":
						result.m_cameraPosition = ParseHelper.GetValueAsVector3(reader);
						break;
					case "CameraZoom":
						result.m_cameraZoom = ParseHelper.GetValueAsFloat(reader);
						break;
					case "TargetName":
						result.m_targetObjectName = ParseHelper.GetValueAsString(reader);
						break;
					case "TargetPosition":
						result.m_targetPosition = ParseHelper.GetValueAsVector3(reader);
						break;
					case "Offset":
						result.m_offset = ParseHelper.GetValueAsVector2(reader);
						break;
					case "RatioScreen":
						result.m_ratio = ParseHelper.GetValueAsFloat(reader);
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
