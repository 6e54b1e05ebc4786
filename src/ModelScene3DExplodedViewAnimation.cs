/*
 * Moves each part from a captured start position along its own axis by its value times the
 * progress. InitAnim finds missing parts by name and records their world start positions;
 * ApplyValue then recomputes every position from those, so repeated calls don't add up. The lists
 * are matched by index, and a part with no value or axis at its index is left where it is. Reading
 * XML uses its own child walk to tell the two meanings of ObjectName apart.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Exploded view of a group of parts: part i moves by m_values[i] along m_axisLocal[i] (a direction
/// in the part's own space). m_distance and m_levelImpacted are the UI settings it was built with.
/// An inversed animation brings the parts back (m_groupLinkedIndex links it to its group).
/// XML element &lt;Exploded&gt;.
/// </summary>
[Serializable]
public class ModelScene3DExplodedViewAnimation : ModelScene3DAnimation
{
	[XmlElement("Distance")]
	public float m_distance = 1f;

	[XmlElement("LevelImpacted")]
	public int m_levelImpacted = -1;

	[XmlElement("GroupLinkedIndex")]
	public int m_groupLinkedIndex = -1;

	[XmlElement("IsInversed")]
	public bool m_isInversed = false;

	[XmlArray("Values"), XmlArrayItem("Value")]
	public List<float> m_values = new List<float>();

	[XmlArray("Axis"), XmlArrayItem("AxisLocal")]
	public List<Vector3> m_axisLocal = new List<Vector3>();

	[XmlArray("Objects"), XmlArrayItem("ObjectName")]
	public List<string> m_fullNameGameObjects = new List<string>();

	[XmlIgnore, Newtonsoft.Json.JsonIgnore]
	public List<GameObject> m_gameObjects = new List<GameObject>();

	private List<Vector3> _startPositions = new List<Vector3>();

	public ModelScene3DExplodedViewAnimation()
	{
	}

	/// <summary>
	/// The lists are duplicated so editing the copy leaves the original as it is; _startPositions
	/// is not copied, so the copy captures its own in InitAnim.
	/// </summary>
	public ModelScene3DExplodedViewAnimation(ModelScene3DExplodedViewAnimation toCopy) : base(toCopy)
	{
		m_distance = toCopy.m_distance;
		m_levelImpacted = toCopy.m_levelImpacted;
		m_groupLinkedIndex = toCopy.m_groupLinkedIndex;
		m_isInversed = toCopy.m_isInversed;
		m_values = new List<float>(toCopy.m_values);
		m_axisLocal = new List<Vector3>(toCopy.m_axisLocal);
		m_fullNameGameObjects = new List<string>(toCopy.m_fullNameGameObjects);
		m_gameObjects = new List<GameObject>(toCopy.m_gameObjects);
	}

	public override AnimationType GetAnimationType()
	{
		return AnimationType.Exploded;
	}

	public override ModelScene3DAnimation CreateCopy()
	{
		return new ModelScene3DExplodedViewAnimation(this);
	}

	public override void InitAnim(GameObject go, AnimationModeToPlay mode)
	{
		base.InitAnim(go, mode);
		if (m_gameObjects == null)
		{
			m_gameObjects = new List<GameObject>();
		}
		// The parts are found again by name when the animation comes from the XML.
		for (int i = 0; i < m_fullNameGameObjects.Count; i++)
		{
			// Padding with null keeps m_gameObjects aligned by index with m_fullNameGameObjects;
			// entries already set are kept.
			if (i >= m_gameObjects.Count)
			{
				m_gameObjects.Add(null);
			}
			if (m_gameObjects[i] == null)
			{
				m_gameObjects[i] = ModelScene3D.FindSceneObject(m_fullNameGameObjects[i]);
			}
		}
		// A start position is stored for every entry, Vector3.zero for a missing part, so the
		// indices stay aligned with m_gameObjects.
		_startPositions = new List<Vector3>();
		foreach (GameObject part in m_gameObjects)
		{
			_startPositions.Add(part != null ? part.transform.position : Vector3.zero);
		}
	}

	protected override void ApplyValue(GameObject go, float value)
	{
		// An inversed animation moves the parts the other way along the same axes.
		float sign = m_isInversed ? -1f : 1f;
		for (int i = 0; i < m_gameObjects.Count && i < _startPositions.Count; i++)
		{
			GameObject part = m_gameObjects[i];
			if (part == null || i >= m_values.Count || i >= m_axisLocal.Count)
			{
				continue;
			}
			// The local axis is turned into world space with the part's current rotation and
			// normalized, so m_values[i] alone sets the distance: value 0.5, m_values 10 and axis
			// (0,0,2) with no rotation move the part 5 along world z.
			Vector3 direction = part.transform.TransformDirection(m_axisLocal[i]).normalized;
			// Computing from the start position, not the current one, gives the same pose for the
			// same progress.
			part.transform.position = _startPositions[i] + direction * (m_values[i] * value * sign);
		}
	}

	protected override bool ParseTag(XmlReader reader)
	{
		switch (reader.Name)
		{
			case "Distance": m_distance = ParseHelper.GetValueAsFloat(reader); return true;
			case "LevelImpacted": m_levelImpacted = ParseInt(reader); return true;
			case "GroupLinkedIndex": m_groupLinkedIndex = ParseInt(reader); return true;
			case "IsInversed": m_isInversed = ParseHelper.GetValueAsBool(reader); return true;
			// Wrapper elements need no work; their items arrive on their own as descendants.
			case "Values": return true;
			case "Value": m_values.Add(ParseHelper.GetValueAsFloat(reader)); return true;
			case "Axis": return true;
			case "AxisLocal": m_axisLocal.Add(ParseHelper.GetValueAsVector3(reader)); return true;
			case "Objects": return true;
		}
		return false;
	}

	public static ModelScene3DExplodedViewAnimation ParseXml(XmlReader reader)
	{
		ModelScene3DExplodedViewAnimation result = new ModelScene3DExplodedViewAnimation();
		// Its own walk replaces ParseChildren so that ObjectName can be read in its two places.
		result.ParseChildrenExploded(reader);
		return result;
	}

	/// <summary>
	/// "ObjectName" is the animated object directly under the animation element, and a part name
	/// inside &lt;Objects&gt;.
	/// </summary>
	private void ParseChildrenExploded(XmlReader reader)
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
				// Depth + 1 is a direct child of the animation element, the animated object read
				// by ParseBaseTag; deeper means an item of Objects: with the animation element at
				// depth 3, an ObjectName at depth 4 is the object and one at depth 5 is a part.
				if (reader.Name == "ObjectName" && reader.Depth > depth + 1)
				{
					m_fullNameGameObjects.Add(ParseHelper.GetValueAsString(reader));
				}
				else if (!ParseBaseTag(reader) && !ParseTag(reader))
				{
					Debug.LogWarning("reader.Name not found " + reader.Name);
				}
			}
			reader.Read();
		}
	}
}
