/*
 * Holds manual and automatic camera speed settings read from XML, plus a zoom speed shared by all
 * instances. UpdateZoomSpeed recomputes that shared value from a distance and this instance's
 * orbit z, and GetZoomSpeed returns whatever any instance stored last. The first instance after
 * ResetDefaultStates is the shared default that later instances copy.
 */
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

public class ModelSpeeds
{
	#region constantes
	/// <summary>
	/// Number of wheel notches the distance is split into when deriving the zoom speed.
	/// </summary>
	private const int c_nbWheelNotch = 50;
	#endregion

	#region public fields
	/// <summary>
	/// The z component multiplies the zoom step in UpdateZoomSpeed.
	/// </summary>
	[XmlElement("OrbitSpeed")]
	public Vector3 m_manualOrbitSpeed = new Vector3(1f, 1f, 200f);

	[XmlElement("TranslateSpeed")]
	public Vector3 m_manualTranslate = Vector3.one;

	[XmlElement("AutoSpeed")]
	public float m_autoDisplacement = 10f;

	[XmlElement("AutoRotation")]
	public float m_autoRotation = 2f;
	#endregion

	#region static fields
	/// <summary>
	/// Static and initially 100, so one value is shared by every instance, and ResetDefaultStates
	/// leaves it unchanged.
	/// </summary>
	private static float m_zoomSpeed = 100f;
	private static ModelSpeeds defaultState;
	#endregion

	#region public
	public ModelSpeeds()
	{
		if (ModelSpeeds.defaultState == null)
		{
			ModelSpeeds.defaultState = this;
		}
		else
		{
			this.m_manualOrbitSpeed = ModelSpeeds.defaultState.m_manualOrbitSpeed;
			this.m_manualTranslate = ModelSpeeds.defaultState.m_manualTranslate;
			this.m_autoDisplacement = ModelSpeeds.defaultState.m_autoDisplacement;
			this.m_autoRotation = ModelSpeeds.defaultState.m_autoRotation;
		}
	}

	/// <summary>
	/// Copy constructor
	/// </summary>
	/// <param name="toCopy"></param>
	public ModelSpeeds(ModelSpeeds toCopy)
	{
		this.m_manualOrbitSpeed = toCopy.m_manualOrbitSpeed;
		this.m_manualTranslate = toCopy.m_manualTranslate;
		this.m_autoDisplacement = toCopy.m_autoDisplacement;
		this.m_autoRotation = toCopy.m_autoRotation;
	}

	/// <summary>
	/// Update ZoomSpeed
	/// </summary>
	/// <param name="newDist"></param>
	public void UpdateZoomSpeed(float newDist)
	{
		// The distance is split into 50 notches and scaled by orbit z, e.g. distance 100 with z
		// 200 gives 100 / 50 * 200 = 400.
		m_zoomSpeed = newDist / c_nbWheelNotch * this.m_manualOrbitSpeed.z;
	}

	/// <summary>
	/// Return ZoomSpeed
	/// </summary>
	/// <returns></returns>
	public float GetZoomSpeed()
	{
		return m_zoomSpeed;
	}

	/// <summary>
	/// Reset the value defaultValue for get default speeds
	/// </summary>
	public static void ResetDefaultStates()
	{
		ModelSpeeds.defaultState = null;
	}

	/// <summary>
	/// Parse xml for ModelSpeeds
	/// </summary>
	/// <param name="reader"></param>
	/// <returns></returns>
	public static ModelSpeeds ParseXml(XmlReader reader)
	{
		// Absent elements keep the default's values, or this instance becomes the default when
		// none exists.
		ModelSpeeds result = new ModelSpeeds();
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
					case "OrbitSpeed":
						result.m_manualOrbitSpeed = ParseHelper.GetValueAsVector3(reader);
						break;
					case "TranslateSpeed":
						result.m_manualTranslate = ParseHelper.GetValueAsVector3(reader);
						break;
					case "AutoSpeed":
						result.m_autoDisplacement = ParseHelper.GetValueAsFloat(reader);
						break;
					case "AutoRotation":
						result.m_autoRotation = ParseHelper.GetValueAsFloat(reader);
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
