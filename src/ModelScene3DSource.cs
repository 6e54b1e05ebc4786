using System;
using System.Collections;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Base of what a 3D scene is made of (ModelScene3D.m_models3Dsources): the converted model of a
/// document (ModelScene3DGlb) and the light (ModelScene3DLight). m_id and m_fileName name the
/// source (for a model: the document id).
/// </summary>
[Serializable]
public abstract class ModelScene3DSource
{
	#region public fields
	[XmlElement("Id")]
	public string m_id = string.Empty;

	[XmlElement("FileName")]
	public string m_fileName = string.Empty;
	#endregion

	#region public
	public ModelScene3DSource()
	{
	}

	protected ModelScene3DSource(ModelScene3DSource toCopy)
	{
		m_id = toCopy.m_id;
		m_fileName = toCopy.m_fileName;
	}

	public abstract ModelScene3DSource CreateCopy();

	/// <summary>
	/// Puts the source in the scene, under the root of the scene objects. onError is called when it
	/// can't be loaded.
	/// </summary>
	public abstract IEnumerator LoadCoroutine(GameObject sceneObjects, Callback onError);

	/// <summary>
	/// Applies the settings of this source (transform of a model, light settings) on what it put
	/// in the scene.
	/// </summary>
	public virtual void ApplyConfig()
	{
	}
	#endregion

	#region protected
	protected void ParseChildren(XmlReader reader)
	{
		int depth = reader.Depth;
		if (reader.IsEmptyElement)
		{
			return;
		}
		reader.Read();
		while (reader.Depth > depth)
		{
			if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement)
			{
				bool found = true;
				switch (reader.Name)
				{
					case "Id": m_id = ParseHelper.GetValueAsString(reader); break;
					case "FileName": m_fileName = ParseHelper.GetValueAsString(reader); break;
					default: found = ParseTag(reader); break;
				}
				if (!found)
				{
					Debug.LogWarning("reader.Name not found " + reader.Name);
				}
			}
			reader.Read();
		}
	}

	protected virtual bool ParseTag(XmlReader reader)
	{
		return false;
	}
	#endregion
}
