/*
 * Holds a POI text marker, built from a name and value, copied through CreateCopy, or read from
 * its XML element by ParseXml.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Text marker of a POI: its value is a language id (title, description, project names).
/// XML: &lt;Text&gt;&lt;MarkerName&gt;POITitle&lt;/MarkerName&gt;&lt;Value&gt;PTit1&lt;/Value&gt;&lt;/Text&gt;.
/// </summary>
[Serializable]
public class ModelSceneMarkerText : ModelSceneMarkerElement
{
	[XmlElement("Value")]
	public string m_value = string.Empty;

	public ModelSceneMarkerText()
	{
	}

	public ModelSceneMarkerText(string markerName, string value)
	{
		m_markerName = markerName;
		m_value = value;
	}

	public ModelSceneMarkerText(ModelSceneMarkerText toCopy) : base(toCopy)
	{
		m_value = toCopy.m_value;
	}

	public override ModelSceneMarkerElement CreateCopy()
	{
		return new ModelSceneMarkerText(this);
	}

	public static ModelSceneMarkerText ParseXml(XmlReader reader)
	{
		ModelSceneMarkerText result = new ModelSceneMarkerText();
		int depth = reader.Depth;
		// A self-closing element has no children, so the marker keeps its empty value.
		if (reader.IsEmptyElement)
		{
			return result;
		}
		reader.Read();
		// Reads child nodes until the reader climbs back to the element's own depth, which leaves
		// it on the end tag.
		while (reader.Depth > depth)
		{
			// Empty children such as <Value/> are skipped, so the value stays empty.
			if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement)
			{
				switch (reader.Name)
				{
					case "MarkerName": result.m_markerName = ParseHelper.GetValueAsString(reader); break;
					case "Value": result.m_value = ParseHelper.GetValueAsString(reader); break;
					default: Debug.LogWarning("reader.Name not found " + reader.Name); break;
				}
			}
			reader.Read();
		}
		return result;
	}
}
