/*
 * Holds the object names listed in a step's editor info, read from XML by ParseXml or copied from
 * another instance.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Editor-only information of a step: the full names of the objects the author put in the step's
/// animation list. XML element &lt;EditorInfo&gt;.
/// </summary>
[Serializable]
public class ModelScene3DEditorStepInfo
{
	[XmlArray("AnimatedObjects"), XmlArrayItem("ObjectName")]
	public List<string> m_animatedObjectsNames = new List<string>();

	public ModelScene3DEditorStepInfo()
	{
	}

	public ModelScene3DEditorStepInfo(ModelScene3DEditorStepInfo toCopy)
	{
		// A null source list gives an empty list, so the field is never null after copying.
		m_animatedObjectsNames = toCopy.m_animatedObjectsNames != null ? new List<string>(toCopy.m_animatedObjectsNames) : new List<string>();
	}

	public static ModelScene3DEditorStepInfo ParseXml(XmlReader reader)
	{
		ModelScene3DEditorStepInfo result = new ModelScene3DEditorStepInfo();
		int depth = reader.Depth;
		if (reader.IsEmptyElement)
		{
			return result;
		}
		reader.Read();
		while (reader.Depth > depth)
		{
			// Empty elements are skipped, so a self-closing ObjectName adds no empty name.
			if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement)
			{
				switch (reader.Name)
				{
					case "AnimatedObjects": break;
					case "ObjectName": result.m_animatedObjectsNames.Add(ParseHelper.GetValueAsString(reader)); break;
					default: Debug.LogWarning("reader.Name not found " + reader.Name); break;
				}
			}
			reader.Read();
		}
		return result;
	}
}
