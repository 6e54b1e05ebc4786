using System;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Camera limits of a scene. The pan box and the orbit distances are computed from the loaded
/// model (RecalculateLimits) and shared by every instance; the optional zoom limits come from the
/// scene XML (&lt;Limits&gt;&lt;ZoomLimits&gt;). Same default-state pattern as ModelSpeeds: the first
/// instance becomes the default and later ones copy it.
/// </summary>
[Serializable, XmlRoot("Limits")]
public class ModelLimits
{
	#region public fields
	/// <summary>
	/// Min and max camera distance to its target. Zero means "no explicit limits": the distance is
	/// then left unclamped by the camera and the model size gives the max zoom.
	/// </summary>
	[XmlElement("ZoomLimits")]
	public Vector2 m_zoomLimits = Vector2.zero;
	#endregion

	#region static fields
	[XmlIgnore]
	public static float[] m_panLimitX = new float[] { -1f, 1f };
	[XmlIgnore]
	public static float[] m_panLimitY = new float[] { -1f, 1f };
	[XmlIgnore]
	public static float[] m_panLimitZ = new float[] { -1f, 1f };
	/// <summary>
	/// Min and max orbit distance computed from the model size and the camera field of view.
	/// </summary>
	[XmlIgnore]
	public static float[] m_orbitLimitZ = new float[] { 0.01f, 10f };

	private static float m_camFov = 24f;
	private static ModelLimits defaultState;
	#endregion

	#region public
	public ModelLimits()
	{
		if (ModelLimits.defaultState == null)
		{
			ModelLimits.defaultState = this;
		}
		else
		{
			this.m_zoomLimits = ModelLimits.defaultState.m_zoomLimits;
		}
	}

	/// <summary>
	/// Copy constructor
	/// </summary>
	public ModelLimits(ModelLimits toCopy)
	{
		this.m_zoomLimits = toCopy.m_zoomLimits;
	}

	public static void ResetDefaultStates()
	{
		ModelLimits.defaultState = null;
		// The next scene starts from the default limits, not from the ones of the previous model.
		m_panLimitX = new float[] { -1f, 1f };
		m_panLimitY = new float[] { -1f, 1f };
		m_panLimitZ = new float[] { -1f, 1f };
		m_orbitLimitZ = new float[] { 0.01f, 10f };
	}

	/// <summary>
	/// Computes the pan box and the orbit distances from the renderers of the loaded model
	/// (ModelScene3D.SceneObjects). Without any renderer the previous limits are kept.
	/// </summary>
	public static void RecalculateLimits()
	{
		Bounds? bounds = ModelScene3D.GetSceneObjectsBounds();
		if (!bounds.HasValue)
		{
			return;
		}
		Bounds b = bounds.Value;
		m_panLimitX = new float[] { b.min.x, b.max.x };
		m_panLimitY = new float[] { b.min.y, b.max.y };
		m_panLimitZ = new float[] { b.min.z, b.max.z };

		float size = b.size.magnitude;
		if (size <= 0f)
		{
			size = 1f;
		}
		// Distance at which the whole model fits in the vertical field of view, with a margin.
		float halfFov = Mathf.Max(1f, m_camFov) * 0.5f * Mathf.Deg2Rad;
		float fitDistance = (size * 0.5f) / Mathf.Tan(halfFov);
		m_orbitLimitZ = new float[] { size * 0.001f, fitDistance * 2f };
	}

	public void SetCamFov(float fov)
	{
		m_camFov = fov;
	}

	public float GetPanXmin() { return m_panLimitX[0]; }
	public float GetPanXmax() { return m_panLimitX[1]; }
	public float GetPanYmin() { return m_panLimitY[0]; }
	public float GetPanYmax() { return m_panLimitY[1]; }
	public float GetPanZmin() { return m_panLimitZ[0]; }
	public float GetPanZmax() { return m_panLimitZ[1]; }

	public Vector2 GetZoomLimits()
	{
		return m_zoomLimits;
	}

	public float GetMinZoom()
	{
		return m_zoomLimits != Vector2.zero ? m_zoomLimits.x : m_orbitLimitZ[0];
	}

	public float GetMaxZoom()
	{
		return m_zoomLimits != Vector2.zero ? m_zoomLimits.y : m_orbitLimitZ[1];
	}

	/// <summary>
	/// The pan box as bounds.
	/// </summary>
	public Bounds GetBoundsLimits()
	{
		Vector3 min = new Vector3(GetPanXmin(), GetPanYmin(), GetPanZmin());
		Vector3 max = new Vector3(GetPanXmax(), GetPanYmax(), GetPanZmax());
		return new Bounds((min + max) / 2f, max - min);
	}

	/// <summary>
	/// Parse xml for ModelLimits
	/// </summary>
	public static ModelLimits ParseXml(XmlReader reader)
	{
		ModelLimits result = new ModelLimits();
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
					case "ZoomLimits":
						result.m_zoomLimits = ParseHelper.GetValueAsVector2(reader);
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
