/*
 * Keeps the settings of the scene's directional light and puts them on one Unity light object that
 * all instances share. Values come from the field defaults, from a copy, or from XML through
 * ParseXml. In ParseXml, the base ParseChildren reads Id and FileName and passes every other child
 * element to ParseTag. ApplyConfig, which LoadCoroutine also calls, creates the light object on
 * its first run and afterwards only updates it. Reset3DScene destroys that object, so the next
 * ApplyConfig builds a new one.
 */
using System;
using System.Collections;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// The directional light of the scene: colour, intensity, direction (Euler angles) and shadow
/// strength. XML element &lt;Light&gt; in &lt;Sources&gt;.
/// </summary>
[Serializable]
public class ModelScene3DLight : ModelScene3DSource
{
	#region public fields
	[XmlElement("Color")]
	public Color m_color = Color.white;

	[XmlElement("Intensity")]
	public float m_intensity = 1f;

	[XmlElement("Rotation")]
	public Vector3 m_rotation = new Vector3(50f, -30f, 0f);

	[XmlElement("ShadowStrength")]
	public float m_shadowStrength = 0.5f;
	#endregion

	/// <summary>
	/// Static, so whichever instance calls ApplyConfig last sets the light seen in the scene.
	/// </summary>
	private static GameObject _lightObject;

	#region public
	public ModelScene3DLight()
	{
		m_id = "Light";
		m_fileName = "Light";
	}

	/// <summary>
	/// Color and Vector3 are structs, so the copy gets its own values and editing it leaves the
	/// source unchanged.
	/// </summary>
	public ModelScene3DLight(ModelScene3DLight toCopy) : base(toCopy)
	{
		m_color = toCopy.m_color;
		m_intensity = toCopy.m_intensity;
		m_rotation = toCopy.m_rotation;
		m_shadowStrength = toCopy.m_shadowStrength;
	}

	public override ModelScene3DSource CreateCopy()
	{
		return new ModelScene3DLight(this);
	}

	/// <summary>
	/// The settings a new scene starts with.
	/// </summary>
	public void ApplyDefaultConfig()
	{
		// These values must stay the same as the field initialisers and the constructor, or a new
		// scene and a reset scene would start differently.
		m_id = "Light";
		m_fileName = "Light";
		m_color = Color.white;
		m_intensity = 1f;
		m_rotation = new Vector3(50f, -30f, 0f);
		m_shadowStrength = 0.5f;
	}

	/// <summary>
	/// Removes the light of the scene.
	/// </summary>
	public static void Reset3DScene()
	{
		if (_lightObject != null)
		{
			UnityEngine.Object.Destroy(_lightObject);
		}
		// Cleared even after Destroy, because Unity destroys the object at the end of the frame;
		// the next ApplyConfig then builds a new light instead of reusing the one being removed.
		_lightObject = null;
	}

	public override IEnumerator LoadCoroutine(GameObject sceneObjects, Callback onError)
	{
		// Building the light needs no waiting, so the coroutine ends in its first step and onError
		// is never called.
		ApplyConfig();
		yield break;
	}

	public override void ApplyConfig()
	{
		if (_lightObject == null)
		{
			// The object and its Directional type are set up only here; later calls change colour,
			// intensity, shadow strength and rotation on the existing light.
			_lightObject = new GameObject("SceneLight");
			Light newLight = _lightObject.AddComponent<Light>();
			newLight.type = LightType.Directional;
		}
		Light light = _lightObject.GetComponent<Light>();
		light.color = m_color;
		light.intensity = m_intensity;
		light.shadowStrength = m_shadowStrength;
		// The Euler angles are in degrees. The default (50, -30, 0) tilts the light 50 degrees
		// around X and turns it -30 degrees around Y.
		_lightObject.transform.rotation = Quaternion.Euler(m_rotation);
	}

	public static ModelScene3DLight ParseXml(XmlReader reader)
	{
		ModelScene3DLight result = new ModelScene3DLight();
		result.ParseChildren(reader);
		return result;
	}
	#endregion

	protected override bool ParseTag(XmlReader reader)
	{
		switch (reader.Name)
		{
			case "Color": m_color = ParseHelper.GetValueAsColor(reader); return true;
			case "Intensity": m_intensity = ParseHelper.GetValueAsFloat(reader); return true;
			case "Rotation": m_rotation = ParseHelper.GetValueAsVector3(reader); return true;
			case "ShadowStrength": m_shadowStrength = ParseHelper.GetValueAsFloat(reader); return true;
		}
		// Returning false makes ParseChildren log the unknown element name as a warning.
		return false;
	}
}
