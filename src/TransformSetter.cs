/*
 * Keeps a part's stored local position, rotation, scale and alpha, reads them from XML and writes
 * them back onto the matching scene object. ParseXml passes a reader on the start element to
 * ParseChildren, which walks the child elements and hands each one to the virtual ParseTag. Apply
 * finds the object lazily by name, sets its transform and then ApplyAlpha tints every material.
 * Subclasses can extend ParseTag, CreateCopy and Apply.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Start transform of a part for the whole sequence (held by the first POI): local position,
/// rotation (Euler angles) and scale, and an alpha (-1: not set). XML element &lt;TransformSetter&gt;.
/// </summary>
[Serializable]
public class TransformSetter
{
	#region public fields
	[XmlElement("ObjectName")]
	public string _fullName = string.Empty;

	[XmlElement("Position")]
	public Vector3 _position = Vector3.zero;

	[XmlElement("Rotation")]
	public Vector3 _rotation = Vector3.zero;

	[XmlElement("Scale")]
	public Vector3 _scale = Vector3.one;

	[XmlElement("Alpha")]
	public float _alpha = -1f;

	[XmlIgnore, Newtonsoft.Json.JsonIgnore]
	public GameObject _gameobject;
	#endregion

	#region public
	public TransformSetter()
	{
	}

	/// <summary>
	/// The cached scene object is copied too, so the copy needs no new name search.
	/// </summary>
	public TransformSetter(TransformSetter toCopy)
	{
		_fullName = toCopy._fullName;
		_position = toCopy._position;
		_rotation = toCopy._rotation;
		_scale = toCopy._scale;
		_alpha = toCopy._alpha;
		_gameobject = toCopy._gameobject;
	}

	public virtual TransformSetter CreateCopy()
	{
		return new TransformSetter(this);
	}

	public GameObject GetGameObject()
	{
		// A found object is cached; while the search gives null, each call searches again.
		if (_gameobject == null && !string.IsNullOrEmpty(_fullName))
		{
			_gameobject = ModelScene3D.FindSceneObject(_fullName);
		}
		return _gameobject;
	}

	public bool IsForObject(string name)
	{
		// A null or empty name never matches; otherwise names match exactly or after
		// CleanObjectName on both sides.
		return !string.IsNullOrEmpty(name) && (_fullName == name || ModelScene3D.CleanObjectName(_fullName) == ModelScene3D.CleanObjectName(name));
	}

	/// <summary>
	/// Puts the object at the stored transform.
	/// </summary>
	public virtual void Apply()
	{
		GameObject go = GetGameObject();
		if (go == null)
		{
			return;
		}
		go.transform.localPosition = _position;
		go.transform.localEulerAngles = _rotation;
		go.transform.localScale = _scale;
		ApplyAlpha();
	}

	/// <summary>
	/// Gives the stored alpha to the renderers of the object.
	/// </summary>
	public void ApplyAlpha()
	{
		GameObject go = GetGameObject();
		// A negative alpha leaves every material unchanged.
		if (go == null || _alpha < 0f)
		{
			return;
		}
		foreach (Renderer renderer in go.GetComponentsInChildren<Renderer>())
		{
			foreach (Material material in renderer.materials)
			{
				Color color = material.color;
				color.a = _alpha;
				material.color = color;
			}
		}
	}

	public static TransformSetter ParseXml(XmlReader reader)
	{
		TransformSetter result = new TransformSetter();
		result.ParseChildren(reader);
		return result;
	}
	#endregion

	#region protected
	protected void ParseChildren(XmlReader reader)
	{
		// An empty element has no children and no end tag, so nothing is read. Otherwise the loop
		// stops back at the start depth, on this element's end tag.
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
				// Empty child elements are skipped; unknown names only log a warning.
				if (!ParseTag(reader))
				{
					Debug.LogWarning("reader.Name not found " + reader.Name);
				}
			}
			reader.Read();
		}
	}

	protected virtual bool ParseTag(XmlReader reader)
	{
		switch (reader.Name)
		{
			case "ObjectName": _fullName = ParseHelper.GetValueAsString(reader); return true;
			case "Position": _position = ParseHelper.GetValueAsVector3(reader); return true;
			case "Rotation": _rotation = ParseHelper.GetValueAsVector3(reader); return true;
			case "Scale": _scale = ParseHelper.GetValueAsVector3(reader); return true;
			case "Alpha": _alpha = ParseHelper.GetValueAsFloat(reader); return true;
		}
		return false;
	}
	#endregion
}
