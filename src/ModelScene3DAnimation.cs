using System;
using System.Xml;
using System.Xml.Serialization;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Base of the animations of a step (POI). An animation acts on one object of the model, found by
/// the hash of its full name (m_hashNameObject) or by that name; it starts m_delay seconds after
/// the step starts and lasts m_duration seconds (-1: until the end of the step).
/// The scene timeline (ModelScene3D) drives it with Apply(object, t), t from 0 (start state) to 1
/// (end state); InitAnim captures the start state of the object.
/// </summary>
[Serializable]
public abstract class ModelScene3DAnimation
{
	public enum AnimationModeToPlay
	{
		normal
	}

	#region public fields
	[XmlElement("Delay")]
	public float m_delay = 0f;

	[XmlElement("Duration")]
	public float m_duration = 1f;

	[XmlElement("ObjectName")]
	public string m_fullNameGameObject = string.Empty;

	[XmlElement("HashName")]
	public int m_hashNameObject;

	[XmlIgnore, JsonIgnore]
	public GameObject m_GameObject;
	#endregion

	#region protected fields
	protected bool _isInit;
	protected float _lastValue = -1f;
	#endregion

	#region public
	public ModelScene3DAnimation()
	{
	}

	protected ModelScene3DAnimation(ModelScene3DAnimation toCopy)
	{
		m_delay = toCopy.m_delay;
		m_duration = toCopy.m_duration;
		m_fullNameGameObject = toCopy.m_fullNameGameObject;
		m_hashNameObject = toCopy.m_hashNameObject;
		m_GameObject = toCopy.m_GameObject;
	}

	/// <summary>
	/// True once the start state of the object is captured.
	/// </summary>
	[XmlIgnore, JsonIgnore]
	public bool IsInit
	{
		get { return _isInit; }
	}

	/// <summary>
	/// True when the object is out of its start state because of this animation.
	/// </summary>
	[XmlIgnore, JsonIgnore]
	public bool HasBeenApplied
	{
		get { return _lastValue > 0f; }
	}

	public abstract AnimationType GetAnimationType();

	public abstract ModelScene3DAnimation CreateCopy();

	/// <summary>
	/// True when the animation lasts until the end of the step.
	/// </summary>
	public bool IsNeverEnding()
	{
		return m_duration < 0f;
	}

	/// <summary>
	/// Progress (0..1) of the animation at a time of the step timeline.
	/// </summary>
	public float GetValueAtTime(float time)
	{
		if (time < m_delay)
		{
			return 0f;
		}
		if (m_duration <= 0f)
		{
			return 1f;
		}
		return Mathf.Clamp01((time - m_delay) / m_duration);
	}

	public void SetHashIdAndSceneObjectFullName(string fullName)
	{
		m_fullNameGameObject = fullName;
		m_hashNameObject = Animator.StringToHash(fullName);
	}

	/// <summary>
	/// Captures the start state of the object.
	/// </summary>
	public virtual void InitAnim(GameObject go, AnimationModeToPlay mode)
	{
		if (go != null)
		{
			m_GameObject = go;
		}
		_isInit = true;
		_lastValue = -1f;
	}

	/// <summary>
	/// Puts the object in its end state (fwd) or back to its start state.
	/// </summary>
	public virtual void StartAnim(GameObject go, bool fwd, AnimationModeToPlay mode)
	{
		if (!_isInit)
		{
			InitAnim(go, mode);
		}
		Apply(go, fwd ? 1f : 0f);
	}

	/// <summary>
	/// Sets the object at a progress of the animation (0 start, 1 end).
	/// </summary>
	public void Apply(GameObject go, float value)
	{
		if (go == null)
		{
			go = m_GameObject;
		}
		if (!_isInit)
		{
			InitAnim(go, AnimationModeToPlay.normal);
		}
		if (value == _lastValue)
		{
			return;
		}
		_lastValue = value;
		ApplyValue(go, value);
	}

	/// <summary>
	/// Sets the object at a time of the step timeline (seconds from the step start).
	/// </summary>
	public virtual void ApplyTime(GameObject go, float time)
	{
		Apply(go, GetValueAtTime(time));
	}

	public virtual void MoveToEnd(GameObject go)
	{
		Apply(go, 1f);
	}

	public virtual void Rewind(GameObject go)
	{
		Apply(go, 0f);
	}

	/// <summary>
	/// Removes what the animation created in the scene.
	/// </summary>
	public virtual void Kill()
	{
		_lastValue = -1f;
	}
	#endregion

	#region protected
	protected abstract void ApplyValue(GameObject go, float value);

	/// <summary>
	/// Reads the common tags; returns false for a tag it does not know.
	/// </summary>
	protected bool ParseBaseTag(XmlReader reader)
	{
		switch (reader.Name)
		{
			case "Delay": m_delay = ParseHelper.GetValueAsFloat(reader); return true;
			case "Duration": m_duration = ParseHelper.GetValueAsFloat(reader); return true;
			case "ObjectName": m_fullNameGameObject = ParseHelper.GetValueAsString(reader); return true;
			case "HashName": m_hashNameObject = ParseInt(reader); return true;
		}
		return false;
	}

	/// <summary>
	/// Parses the children of the current element with ParseTag.
	/// </summary>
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
				if (!ParseBaseTag(reader) && !ParseTag(reader))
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

	protected static int ParseInt(XmlReader reader)
	{
		int value;
		int.TryParse(ParseHelper.GetValueAsString(reader), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out value);
		return value;
	}
	#endregion
}
