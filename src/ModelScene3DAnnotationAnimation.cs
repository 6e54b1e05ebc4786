/*
 * Shows a step annotation as a panel object that is built on demand and destroyed whenever the
 * step time is before the delay or the progress falls to zero. ApplyTime does not go through the
 * base Apply path: it hands the raw step time to the panel player, while Apply, through
 * ApplyValue, sends one fixed time. Both paths share CreateAnnotation, which builds the panel once
 * and reuses it until Kill clears _annotation. Reading XML goes through the base ParseChildren,
 * with ParseTag taking the annotation tags.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// A 3D annotation: a floating text panel (prefab Interface/Prefabs/Common/Annotation, player
/// AnnotationAnimation) with a line from m_lineStartPoint to m_lineEndPoint, both local to the
/// object. In the editor m_message is the id of the step annotation on the back end; elsewhere it
/// is the text (or, in Preview, a text id "EAnn"+message). Dates are Windows file times.
/// XML element &lt;Annotation&gt;.
/// </summary>
[Serializable]
public class ModelScene3DAnnotationAnimation : ModelScene3DAnimation
{
	[XmlElement("BackgroundColor")]
	public Color m_backgroundColor = Color.white;

	[XmlElement("LineStartPoint")]
	public Vector3 m_lineStartPoint = Vector3.zero;

	[XmlElement("LineEndPoint")]
	public Vector3 m_lineEndPoint = Vector3.zero;

	[XmlElement("Message")]
	public string m_message = string.Empty;

	[XmlElement("CreatorName")]
	public string m_creatorName = string.Empty;

	[XmlElement("CreationDate")]
	public double m_creationDate = -1;

	[XmlElement("LastUpdateName")]
	public string m_lastUpdateName = string.Empty;

	[XmlElement("LastUpdateDate")]
	public double m_lastUpdateDate = -1;

	/// <summary>
	/// Ids of the step medias shown with the annotation (null: none).
	/// </summary>
	[XmlArray("LinkedMedias"), XmlArrayItem("MediaId")]
	public List<string> m_linkedMedias;

	[XmlElement("Fade")]
	public bool m_fade = true;

	[XmlElement("LastTheWholeStep")]
	public bool m_lastTheWholeStep = true;

	private AnnotationAnimation _annotation;

	public ModelScene3DAnnotationAnimation()
	{
	}

	/// <summary>
	/// The media list is duplicated so the copy can change its links without touching the original;
	/// _annotation is not copied, so the copy builds its own panel.
	/// </summary>
	public ModelScene3DAnnotationAnimation(ModelScene3DAnnotationAnimation toCopy) : base(toCopy)
	{
		m_backgroundColor = toCopy.m_backgroundColor;
		m_lineStartPoint = toCopy.m_lineStartPoint;
		m_lineEndPoint = toCopy.m_lineEndPoint;
		m_message = toCopy.m_message;
		m_creatorName = toCopy.m_creatorName;
		m_creationDate = toCopy.m_creationDate;
		m_lastUpdateName = toCopy.m_lastUpdateName;
		m_lastUpdateDate = toCopy.m_lastUpdateDate;
		m_linkedMedias = toCopy.m_linkedMedias != null ? new List<string>(toCopy.m_linkedMedias) : null;
		m_fade = toCopy.m_fade;
		m_lastTheWholeStep = toCopy.m_lastTheWholeStep;
	}

	public override AnimationType GetAnimationType()
	{
		return AnimationType.Annotation;
	}

	public override ModelScene3DAnimation CreateCopy()
	{
		return new ModelScene3DAnnotationAnimation(this);
	}

	/// <summary>
	/// The panel follows the step time (fade in, hold, fade out).
	/// </summary>
	public override void ApplyTime(GameObject go, float time)
	{
		// A null object falls back to the one kept in m_GameObject.
		if (go == null)
		{
			go = m_GameObject;
		}
		// Before the delay the panel is destroyed, not hidden, so scrubbing back before the start
		// removes it; e.g. m_delay 2 and time 1.5 kill it.
		if (time < m_delay)
		{
			Kill();
			return;
		}
		// _lastValue is left as it is here, since this path does not go through Apply.
		if (CreateAnnotation(go))
		{
			_annotation.GoToTime(time);
		}
	}

	protected override void ApplyValue(GameObject go, float value)
	{
		// A zero progress (Rewind or the start state) removes the panel.
		if (value <= 0f)
		{
			Kill();
			return;
		}
		if (CreateAnnotation(go))
		{
			// Any positive progress shows the panel at one fixed time instead of following the
			// value: m_delay + 1 when it lasts the whole step or never ends, else the end of its
			// duration; e.g. delay 2, duration 3 and m_lastTheWholeStep false give 5, and duration
			// 0 gives 2.
			_annotation.GoToTime(m_lastTheWholeStep || IsNeverEnding() ? m_delay + 1f : m_delay + Mathf.Max(0f, m_duration));
		}
	}

	private bool CreateAnnotation(GameObject go)
	{
		// The panel is built once; later calls reuse it until Kill clears the field.
		if (_annotation != null)
		{
			return true;
		}
		// With no object or no loadable prefab the callers skip the panel update.
		if (go == null)
		{
			return false;
		}
		GameObject annotationObject = UnityEngine.Object.Instantiate(Resources.Load("Interface/Prefabs/Common/Annotation")) as GameObject;
		if (annotationObject == null)
		{
			return false;
		}
		annotationObject.tag = "AnimationObject";
		_annotation = annotationObject.GetComponent<AnnotationAnimation>();
		_annotation.Init(this, go);
		_annotation.InitAnimation();
		return true;
	}

	/// <summary>
	/// Removes the panel from the scene.
	/// </summary>
	public override void Kill()
	{
		base.Kill();
		if (_annotation != null)
		{
			// The field is cleared before Destroy, which only takes effect at the end of the
			// frame, so a later CreateAnnotation builds a new panel instead of using the one being
			// destroyed.
			AnnotationAnimation annotation = _annotation;
			_annotation = null;
			UnityEngine.Object.Destroy(annotation.gameObject);
		}
	}

	protected override bool ParseTag(XmlReader reader)
	{
		switch (reader.Name)
		{
			case "BackgroundColor": m_backgroundColor = ParseHelper.GetValueAsColor(reader); return true;
			case "LineStartPoint": m_lineStartPoint = ParseHelper.GetValueAsVector3(reader); return true;
			case "LineEndPoint": m_lineEndPoint = ParseHelper.GetValueAsVector3(reader); return true;
			case "Message": m_message = ParseHelper.GetValueAsString(reader); return true;
			case "CreatorName": m_creatorName = ParseHelper.GetValueAsString(reader); return true;
			case "CreationDate": m_creationDate = ParseDouble(reader); return true;
			case "LastUpdateName": m_lastUpdateName = ParseHelper.GetValueAsString(reader); return true;
			case "LastUpdateDate": m_lastUpdateDate = ParseDouble(reader); return true;
			// ParseChildren walks every descendant, so the wrapper and its MediaId items both
			// arrive here; a self-closing wrapper is skipped by ParseChildren and leaves the list
			// null.
			case "LinkedMedias":
				if (m_linkedMedias == null)
				{
					m_linkedMedias = new List<string>();
				}
				return true;
			case "MediaId":
				if (m_linkedMedias == null)
				{
					m_linkedMedias = new List<string>();
				}
				m_linkedMedias.Add(ParseHelper.GetValueAsString(reader));
				return true;
			case "Fade": m_fade = ParseHelper.GetValueAsBool(reader); return true;
			case "LastTheWholeStep": m_lastTheWholeStep = ParseHelper.GetValueAsBool(reader); return true;
		}
		return false;
	}

	private static double ParseDouble(XmlReader reader)
	{
		double value;
		// The invariant culture reads "1.5" whatever the device locale; a value that can't be
		// parsed gives 0.
		double.TryParse(ParseHelper.GetValueAsString(reader), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value);
		return value;
	}

	public static ModelScene3DAnnotationAnimation ParseXml(XmlReader reader)
	{
		ModelScene3DAnnotationAnimation result = new ModelScene3DAnnotationAnimation();
		// The reader must be on the annotation element; it is left on its closing tag.
		result.ParseChildren(reader);
		return result;
	}
}
