using System;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Material set by the user (or read from the CAD file) on a part: albedo colour, tiling and the
/// names of the texture packages. Texture names equal to NOTEXTURE ("-666") or empty mean none.
/// Held by ModelScene3DMaterialAnimation in the scene XML (&lt;Material&gt;).
/// </summary>
[Serializable, XmlRoot("Material")]
public class ModelEditorMaterial
{
	public const string NOTEXTURE = "-666";

	#region public fields
	[XmlElement("AlbedoColor")]
	public Color m_albedoColor = Color.white;

	[XmlElement("Tiling")]
	public Vector2 m_tiling = Vector2.one;

	[XmlElement("TilingScale")]
	public float m_tilingScale = 1f;

	[XmlElement("Metallic")]
	public float m_metallic = 0f;

	[XmlElement("Smoothness")]
	public float m_smoothness = 0.5f;

	/// <summary>
	/// Path of the preset in the materials list (Resources Materials/MaterialsToJson).
	/// </summary>
	[XmlElement("MatFullName")]
	public string m_matFullName = string.Empty;

	/// <summary>
	/// Name of the material in the CAD file.
	/// </summary>
	[XmlElement("SwName")]
	public string m_swName = string.Empty;

	[XmlElement("AlbedoTexture")]
	public string m_albedoTextureName = NOTEXTURE;

	[XmlElement("MetallicTexture")]
	public string m_metallicTextureName = NOTEXTURE;

	[XmlElement("NormalTexture")]
	public string m_NormalTextureName = NOTEXTURE;

	[XmlElement("HeightTexture")]
	public string m_HeightTextureName = NOTEXTURE;

	[XmlElement("OcclusionTexture")]
	public string m_OcclusionTextureName = NOTEXTURE;

	[XmlElement("EmissionTexture")]
	public string m_EmissionTextureName = NOTEXTURE;
	#endregion

	#region public
	public ModelEditorMaterial()
	{
	}

	public ModelEditorMaterial(Color albedo)
	{
		m_albedoColor = albedo;
	}

	public ModelEditorMaterial(ModelEditorMaterial toCopy)
	{
		UpdateMaterial(toCopy);
	}

	/// <summary>
	/// Copies every value of the other material into this one.
	/// </summary>
	public void UpdateMaterial(ModelEditorMaterial other)
	{
		if (other == null)
		{
			return;
		}
		m_albedoColor = other.m_albedoColor;
		m_tiling = other.m_tiling;
		m_tilingScale = other.m_tilingScale;
		m_metallic = other.m_metallic;
		m_smoothness = other.m_smoothness;
		m_matFullName = other.m_matFullName;
		m_swName = other.m_swName;
		m_albedoTextureName = other.m_albedoTextureName;
		m_metallicTextureName = other.m_metallicTextureName;
		m_NormalTextureName = other.m_NormalTextureName;
		m_HeightTextureName = other.m_HeightTextureName;
		m_OcclusionTextureName = other.m_OcclusionTextureName;
		m_EmissionTextureName = other.m_EmissionTextureName;
	}

	public static bool HasTexture(string textureName)
	{
		return !string.IsNullOrEmpty(textureName) && textureName != NOTEXTURE;
	}

	/// <summary>
	/// Writes the colour and the values of this model on a renderer material.
	/// </summary>
	public void ApplyToMaterial(Material material)
	{
		if (material == null)
		{
			return;
		}
		material.color = m_albedoColor;
		material.SetFloat("_Metallic", m_metallic);
		material.SetFloat("_Glossiness", m_smoothness);
		material.mainTextureScale = m_tiling * m_tilingScale;
	}

	/// <summary>
	/// Parse xml for ModelEditorMaterial
	/// </summary>
	public static ModelEditorMaterial ParseXml(XmlReader reader)
	{
		ModelEditorMaterial result = new ModelEditorMaterial();
		int depth = reader.Depth;
		if (reader.IsEmptyElement)
		{
			return result;
		}
		reader.Read();
		while (reader.Depth > depth)
		{
			if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement)
			{
				switch (reader.Name)
				{
					case "AlbedoColor": result.m_albedoColor = ParseHelper.GetValueAsColor(reader); break;
					case "Tiling": result.m_tiling = ParseHelper.GetValueAsVector2(reader); break;
					case "TilingScale": result.m_tilingScale = ParseHelper.GetValueAsFloat(reader); break;
					case "Metallic": result.m_metallic = ParseHelper.GetValueAsFloat(reader); break;
					case "Smoothness": result.m_smoothness = ParseHelper.GetValueAsFloat(reader); break;
					case "MatFullName": result.m_matFullName = ParseHelper.GetValueAsString(reader); break;
					case "SwName": result.m_swName = ParseHelper.GetValueAsString(reader); break;
					case "AlbedoTexture": result.m_albedoTextureName = ParseHelper.GetValueAsString(reader); break;
					case "MetallicTexture": result.m_metallicTextureName = ParseHelper.GetValueAsString(reader); break;
					case "NormalTexture": result.m_NormalTextureName = ParseHelper.GetValueAsString(reader); break;
					case "HeightTexture": result.m_HeightTextureName = ParseHelper.GetValueAsString(reader); break;
					case "OcclusionTexture": result.m_OcclusionTextureName = ParseHelper.GetValueAsString(reader); break;
					case "EmissionTexture": result.m_EmissionTextureName = ParseHelper.GetValueAsString(reader); break;
					default:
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
