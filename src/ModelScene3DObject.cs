using System;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// State of one part of the model in a POI, found by its full name (m_objectName, the hierarchy
/// path, possibly starting with "SceneObjects/") or the hash of that name. m_isMasked is the
/// visibility recorded by the editor: true when the part is shown. XML element &lt;Object&gt;.
/// </summary>
[Serializable]
public class ModelScene3DObject
{
	#region public fields
	[XmlElement("ObjectName")]
	public string m_objectName = string.Empty;

	[XmlElement("HashName")]
	public int m_hashName;

	[XmlElement("IsNotDelete")]
	public bool m_isNotDelete = true;

	[XmlElement("IsMasked")]
	public bool m_isMasked = true;

	/// <summary>
	/// Record created only to carry the material read from the CAD file; not sent with the
	/// default state.
	/// </summary>
	[XmlElement("IsSwMatTemporary")]
	public bool m_isSolidworksMatTemporaryObject = false;
	#endregion

	[XmlIgnore, Newtonsoft.Json.JsonIgnore]
	private GameObject _gameObject;

	#region public
	public ModelScene3DObject()
	{
	}

	public ModelScene3DObject(GameObject go)
	{
		_gameObject = go;
		m_objectName = ModelScene3D.GetRecursiveNamePath(go);
		m_hashName = Animator.StringToHash(m_objectName);
	}

	public ModelScene3DObject(ModelScene3DObject toCopy)
	{
		m_objectName = toCopy.m_objectName;
		m_hashName = toCopy.m_hashName;
		m_isNotDelete = toCopy.m_isNotDelete;
		m_isMasked = toCopy.m_isMasked;
		m_isSolidworksMatTemporaryObject = toCopy.m_isSolidworksMatTemporaryObject;
		_gameObject = toCopy._gameObject;
	}

	public void SetSolidworksMatTemporaryObject(bool isTemporary)
	{
		m_isSolidworksMatTemporaryObject = isTemporary;
	}

	public GameObject GetGameObject()
	{
		if (_gameObject == null)
		{
			_gameObject = ModelScene3D.FindSceneObject(m_objectName);
			if (_gameObject == null && m_hashName != 0)
			{
				_gameObject = ModelScene3D.GetGameObjectFromHashInScene(m_hashName);
			}
		}
		return _gameObject;
	}

	public static ModelScene3DObject ParseXml(XmlReader reader)
	{
		ModelScene3DObject result = new ModelScene3DObject();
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
					case "ObjectName": result.m_objectName = ParseHelper.GetValueAsString(reader); break;
					case "HashName":
						int hash;
						int.TryParse(ParseHelper.GetValueAsString(reader), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out hash);
						result.m_hashName = hash;
						break;
					case "IsNotDelete": result.m_isNotDelete = ParseHelper.GetValueAsBool(reader); break;
					case "IsMasked": result.m_isMasked = ParseHelper.GetValueAsBool(reader); break;
					case "IsSwMatTemporary": result.m_isSolidworksMatTemporaryObject = ParseHelper.GetValueAsBool(reader); break;
					default: Debug.LogWarning("reader.Name not found " + reader.Name); break;
				}
			}
			reader.Read();
		}
		if (result.m_hashName == 0 && !string.IsNullOrEmpty(result.m_objectName))
		{
			result.m_hashName = Animator.StringToHash(result.m_objectName);
		}
		return result;
	}
	#endregion
}
