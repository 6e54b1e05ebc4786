using System;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Image marker of a POI (loading image, sequence image): the sprite name of the picture in the
/// project interface folder and the url it was downloaded from (a url that is null, ends with "/"
/// or with "null" means no picture).
/// </summary>
[Serializable]
public class ModelSceneMarkerTexture : ModelSceneMarkerElement
{
	[XmlElement("SpriteName")]
	public string m_spriteName = string.Empty;

	[XmlElement("Url")]
	public string m_url;

	public ModelSceneMarkerTexture()
	{
	}

	public ModelSceneMarkerTexture(ModelSceneMarkerTexture toCopy) : base(toCopy)
	{
		m_spriteName = toCopy.m_spriteName;
		m_url = toCopy.m_url;
	}

	public override ModelSceneMarkerElement CreateCopy()
	{
		return new ModelSceneMarkerTexture(this);
	}

	public static ModelSceneMarkerTexture ParseXml(XmlReader reader)
	{
		ModelSceneMarkerTexture result = new ModelSceneMarkerTexture();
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
					case "MarkerName": result.m_markerName = ParseHelper.GetValueAsString(reader); break;
					case "SpriteName": result.m_spriteName = ParseHelper.GetValueAsString(reader); break;
					case "Url": result.m_url = ParseHelper.GetValueAsString(reader); break;
					default: Debug.LogWarning("reader.Name not found " + reader.Name); break;
				}
			}
			reader.Read();
		}
		return result;
	}
}
