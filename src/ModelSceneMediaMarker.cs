using System;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Media attached to a POI (picture, movie, pdf document, audio). m_name is the file name without
/// extension in the project Interface/Medias folder, m_url where it comes from.
/// </summary>
[Serializable]
public class ModelSceneMediaMarker : ModelSceneMarkerElement
{
	public enum MediaType
	{
		Picture,
		Movie,
		Document,
		Audio
	}

	[XmlElement("Name")]
	public string m_name = string.Empty;

	[XmlElement("Url")]
	public string m_url = string.Empty;

	[XmlElement("Type")]
	public MediaType m_mediaType = MediaType.Picture;

	/// <summary>
	/// Id of the media on the back end (editor steps), used to link annotations to medias.
	/// </summary>
	[XmlElement("MediaId")]
	public string m_mediaId = string.Empty;

	public ModelSceneMediaMarker()
	{
	}

	public ModelSceneMediaMarker(ModelSceneMediaMarker toCopy) : base(toCopy)
	{
		m_name = toCopy.m_name;
		m_url = toCopy.m_url;
		m_mediaType = toCopy.m_mediaType;
		m_mediaId = toCopy.m_mediaId;
	}

	public override ModelSceneMarkerElement CreateCopy()
	{
		return new ModelSceneMediaMarker(this);
	}

	/// <summary>
	/// Media type for a MIME type ("application/pdf", "image/png", "video/mp4" ...).
	/// </summary>
	public static MediaType GetMediaTypeFromMime(string mime)
	{
		if (string.IsNullOrEmpty(mime))
		{
			return MediaType.Picture;
		}
		if (mime.StartsWith("video"))
		{
			return MediaType.Movie;
		}
		if (mime.StartsWith("audio"))
		{
			return MediaType.Audio;
		}
		if (mime.Contains("pdf"))
		{
			return MediaType.Document;
		}
		return MediaType.Picture;
	}

	public static ModelSceneMediaMarker ParseXml(XmlReader reader)
	{
		ModelSceneMediaMarker result = new ModelSceneMediaMarker();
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
					case "Name": result.m_name = ParseHelper.GetValueAsString(reader); break;
					case "Url": result.m_url = ParseHelper.GetValueAsString(reader); break;
					case "MediaId": result.m_mediaId = ParseHelper.GetValueAsString(reader); break;
					case "Type":
						MediaType type;
						if (Enum.TryParse(ParseHelper.GetValueAsString(reader), true, out type))
						{
							result.m_mediaType = type;
						}
						break;
					default: Debug.LogWarning("reader.Name not found " + reader.Name); break;
				}
			}
			reader.Read();
		}
		return result;
	}
}
