/*
 * Holds a POI's marker elements and finds them by type and name. Texts and textures are looked up
 * by m_markerName among elements of the matching type, and the first match wins; medias are all
 * collected in list order. SetText changes the first matching text or appends a new one, and
 * BroadcastMarkers sends every element in list order. ParseXml adds one element for each non-empty
 * Text, Texture or Media child. The copy constructor copies each element through CreateCopy and
 * leaves out any that return null.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Markers of a POI (&lt;Markers&gt;): the texts (language ids), images and medias shown with it.
/// Text markers are found by name: POITitle, POIDescription, SequenceTitle, SequenceDescription,
/// PlayerProjectName, SequenceProjectName; image markers: LoadingImage, SequenceImage; every
/// &lt;Media&gt; is a media of the POI.
/// </summary>
[Serializable, XmlRoot("Markers")]
public class ModelSceneMarker
{
	public const string POITITLE = "POITitle";
	public const string POIDESCRIPTION = "POIDescription";
	public const string SEQUENCETITLE = "SequenceTitle";
	public const string SEQUENCEDESCRIPTION = "SequenceDescription";
	public const string PLAYERPROJECTNAME = "PlayerProjectName";
	public const string SEQUENCEPROJECTNAME = "SequenceProjectName";
	public const string LOADINGIMAGE = "LoadingImage";
	public const string SEQUENCEIMAGE = "SequenceImage";

	#region public fields
	/// <summary>
	/// The three XmlElement attributes make XmlSerializer write each element under the tag of its
	/// runtime type; ParseXml reads the same three tags by hand.
	/// </summary>
	[XmlElement("Text", typeof(ModelSceneMarkerText))]
	[XmlElement("Texture", typeof(ModelSceneMarkerTexture))]
	[XmlElement("Media", typeof(ModelSceneMediaMarker))]
	public List<ModelSceneMarkerElement> m_markers = new List<ModelSceneMarkerElement>();
	#endregion

	#region public
	public ModelSceneMarker()
	{
	}

	public ModelSceneMarker(ModelSceneMarker toCopy)
	{
		// A null list in the source gives an empty list here, never null.
		m_markers = new List<ModelSceneMarkerElement>();
		if (toCopy.m_markers != null)
		{
			foreach (ModelSceneMarkerElement marker in toCopy.m_markers)
			{
				ModelSceneMarkerElement copy = marker.CreateCopy();
				// Elements whose CreateCopy returns null are dropped, so a copy can have fewer
				// elements than its source.
				if (copy != null)
				{
					m_markers.Add(copy);
				}
			}
		}
	}

	/// <summary>
	/// The text checks never return null: a missing marker or a null value gives an empty string.
	/// The image checks return null when no texture marker has the name.
	/// </summary>
	public string CheckPOITitle() { return GetText(POITITLE); }
	public string CheckPOIDescription() { return GetText(POIDESCRIPTION); }
	public string CheckSequenceTitle() { return GetText(SEQUENCETITLE); }
	public string CheckSequenceDescription() { return GetText(SEQUENCEDESCRIPTION); }
	public string CheckPlayerProjectName() { return GetText(PLAYERPROJECTNAME); }
	public string CheckSequenceProjectName() { return GetText(SEQUENCEPROJECTNAME); }
	public ModelSceneMarkerTexture CheckLoadingImage() { return GetTexture(LOADINGIMAGE); }
	public ModelSceneMarkerTexture CheckSequenceImage() { return GetTexture(SEQUENCEIMAGE); }

	/// <summary>
	/// All the medias of the POI, in XML order.
	/// </summary>
	public List<ModelSceneMediaMarker> CheckPOIMedias()
	{
		List<ModelSceneMediaMarker> medias = new List<ModelSceneMediaMarker>();
		foreach (ModelSceneMarkerElement marker in m_markers)
		{
			// Text and texture markers are skipped, so the result is empty when the POI has no
			// Media element.
			if (marker is ModelSceneMediaMarker)
			{
				medias.Add((ModelSceneMediaMarker)marker);
			}
		}
		return medias;
	}

	/// <summary>
	/// Sets (or adds) a text marker.
	/// </summary>
	public void SetText(string markerName, string value)
	{
		// Only the first text with this name is changed. Duplicates read from XML keep their
		// values, and GetText reads that same first one.
		ModelSceneMarkerText text = m_markers.Find(m => m is ModelSceneMarkerText && m.m_markerName == markerName) as ModelSceneMarkerText;
		if (text == null)
		{
			m_markers.Add(new ModelSceneMarkerText(markerName, value));
		}
		else
		{
			text.m_value = value;
		}
	}

	public void BroadcastMarkers(bool undo = false)
	{
		foreach (ModelSceneMarkerElement marker in m_markers)
		{
			// The undo flag is passed unchanged to each element, in list order.
			marker.SendBroadcast(undo);
		}
	}

	public static ModelSceneMarker ParseXml(XmlReader reader)
	{
		ModelSceneMarker result = new ModelSceneMarker();
		int depth = reader.Depth;
		// An empty Markers element gives an empty list.
		if (reader.IsEmptyElement)
		{
			return result;
		}
		reader.Read();
		while (reader.Depth > depth)
		{
			// Empty children such as an empty Text element are skipped and add no marker.
			if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement)
			{
				switch (reader.Name)
				{
					case "Text": result.m_markers.Add(ModelSceneMarkerText.ParseXml(reader)); break;
					case "Texture": result.m_markers.Add(ModelSceneMarkerTexture.ParseXml(reader)); break;
					case "Media": result.m_markers.Add(ModelSceneMediaMarker.ParseXml(reader)); break;
					// An unknown element is only logged. The loop keeps reading inside it, so its
					// child elements go through this same switch.
					default: Debug.LogWarning("reader.Name not found " + reader.Name); break;
				}
			}
			reader.Read();
		}
		return result;
	}
	#endregion

	#region private
	private string GetText(string markerName)
	{
		ModelSceneMarkerText text = m_markers.Find(m => m is ModelSceneMarkerText && m.m_markerName == markerName) as ModelSceneMarkerText;
		return text != null && text.m_value != null ? text.m_value : string.Empty;
	}

	private ModelSceneMarkerTexture GetTexture(string markerName)
	{
		// The as cast gives null when no texture marker has the name, and callers must check for
		// that.
		return m_markers.Find(m => m is ModelSceneMarkerTexture && m.m_markerName == markerName) as ModelSceneMarkerTexture;
	}
	#endregion
}
