/*
 * Shows a ruler prefab while the animation value is above zero and removes it otherwise. InitAnim
 * finds the second object by its full name when no reference is held yet. ApplyValue then passes
 * the target object, that second object and the stored points, shift, orientation, type, distance
 * and curve points to RulerPreview.SetRulerAnimation, which does the drawing. Each instance holds
 * at most one ruler in _ruler. It is created on the first positive value, and DestroyRuler removes
 * it on zero or below and on Kill. ParseTag fills the fields from XML and appends each Point
 * element to m_curvePoints.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// A saved measure: shown as a ruler (prefab Interface/Prefabs/Common/Ruler) between a point of the
/// first object and a point of the second one (points local to their objects). XML element
/// &lt;Ruler&gt;.
/// </summary>
[Serializable]
public class ModelScene3DRulerAnimation : ModelScene3DAnimation
{
	[XmlElement("LineStartPoint")]
	public Vector3 m_lineStartPoint = Vector3.zero;

	[XmlElement("SecondObjectName")]
	public string m_fullNameSecondGameObject = string.Empty;

	[XmlElement("SecondLineStartPoint")]
	public Vector3 m_secondLineStartPoint = Vector3.zero;

	[XmlElement("LocalOrientation")]
	public Vector3 m_LocalOrientation = Vector3.zero;

	[XmlElement("RulerType")]
	public RulerPreview.RulerType m_rulerType = RulerPreview.RulerType.BetweenPoints;

	[XmlElement("Distance")]
	public float m_distance = -1f;

	[XmlElement("Shift")]
	public Vector3 m_shift = Vector3.zero;

	/// <summary>
	/// Stays null unless it is copied or XML contains CurvePoints or Point; a null list is passed
	/// on to SetRulerAnimation as it is.
	/// </summary>
	[XmlArray("CurvePoints"), XmlArrayItem("Point")]
	public List<Vector3> m_curvePoints;

	/// <summary>
	/// Not saved to XML, so after loading it is found again from m_fullNameSecondGameObject in
	/// InitAnim.
	/// </summary>
	[XmlIgnore, Newtonsoft.Json.JsonIgnore]
	public GameObject m_SecondGameObject;

	private RulerPreview _ruler;

	public ModelScene3DRulerAnimation()
	{
	}

	public ModelScene3DRulerAnimation(ModelScene3DRulerAnimation toCopy) : base(toCopy)
	{
		m_lineStartPoint = toCopy.m_lineStartPoint;
		m_fullNameSecondGameObject = toCopy.m_fullNameSecondGameObject;
		m_secondLineStartPoint = toCopy.m_secondLineStartPoint;
		m_LocalOrientation = toCopy.m_LocalOrientation;
		m_rulerType = toCopy.m_rulerType;
		m_distance = toCopy.m_distance;
		m_shift = toCopy.m_shift;
		// A new list is made so that adding points to the copy does not change the source. The
		// second object reference below is shared, not looked up again.
		m_curvePoints = toCopy.m_curvePoints != null ? new List<Vector3>(toCopy.m_curvePoints) : null;
		m_SecondGameObject = toCopy.m_SecondGameObject;
	}

	public override AnimationType GetAnimationType()
	{
		return AnimationType.Ruler;
	}

	public override ModelScene3DAnimation CreateCopy()
	{
		return new ModelScene3DRulerAnimation(this);
	}

	public override void InitAnim(GameObject go, AnimationModeToPlay mode)
	{
		base.InitAnim(go, mode);
		// The lookup runs only when no reference is held and a name is stored, so a reference from
		// the copy constructor or an earlier call is kept.
		if (m_SecondGameObject == null && !string.IsNullOrEmpty(m_fullNameSecondGameObject))
		{
			m_SecondGameObject = ModelScene3D.FindSceneObject(m_fullNameSecondGameObject);
		}
	}

	protected override void ApplyValue(GameObject go, float value)
	{
		// Zero or below removes the ruler. For example, rewinding to 0 destroys it, and a later
		// positive value builds a fresh one.
		if (value <= 0f)
		{
			DestroyRuler();
			return;
		}
		// The ruler is built once. Further positive values change nothing while it exists, so
		// edited fields reach the scene only after it is destroyed and rebuilt. A null go also
		// prevents building.
		if (_ruler == null && go != null)
		{
			GameObject rulerObject = UnityEngine.Object.Instantiate(Resources.Load("Interface/Prefabs/Common/Ruler")) as GameObject;
			// The as cast gives null when the loaded asset is not a GameObject; nothing is shown
			// then, and the next positive value tries again.
			if (rulerObject == null)
			{
				return;
			}
			rulerObject.tag = "AnimationObject";
			_ruler = rulerObject.GetComponent<RulerPreview>();
			_ruler.SetRulerAnimation(go, m_lineStartPoint, m_SecondGameObject, m_secondLineStartPoint, m_shift, m_LocalOrientation, m_rulerType, m_distance, m_curvePoints);
		}
	}

	public override void Kill()
	{
		base.Kill();
		DestroyRuler();
	}

	private void DestroyRuler()
	{
		if (_ruler != null)
		{
			UnityEngine.Object.Destroy(_ruler.gameObject);
		}
		// Cleared so the next positive value builds a new ruler. When no ruler exists, only the
		// field is cleared.
		_ruler = null;
	}

	protected override bool ParseTag(XmlReader reader)
	{
		switch (reader.Name)
		{
			case "LineStartPoint": m_lineStartPoint = ParseHelper.GetValueAsVector3(reader); return true;
			case "SecondObjectName": m_fullNameSecondGameObject = ParseHelper.GetValueAsString(reader); return true;
			case "SecondLineStartPoint": m_secondLineStartPoint = ParseHelper.GetValueAsVector3(reader); return true;
			case "LocalOrientation": m_LocalOrientation = ParseHelper.GetValueAsVector3(reader); return true;
			case "RulerType":
				RulerPreview.RulerType type;
				// Enum.TryParse here is case-sensitive and also accepts numeric text. Text it
				// cannot parse keeps the current type, BetweenPoints by default.
				if (Enum.TryParse(ParseHelper.GetValueAsString(reader), out type))
				{
					m_rulerType = type;
				}
				return true;
			case "Distance": m_distance = ParseHelper.GetValueAsFloat(reader); return true;
			case "Shift": m_shift = ParseHelper.GetValueAsVector3(reader); return true;
			// Only creates the list; the Point elements inside are handled by the Point case and
			// appended in order. For example, two Point children a then b give [a, b].
			case "CurvePoints":
				if (m_curvePoints == null)
				{
					m_curvePoints = new List<Vector3>();
				}
				return true;
			case "Point":
				// A Point without a CurvePoints element before it still creates the list, so no
				// point is lost.
				if (m_curvePoints == null)
				{
					m_curvePoints = new List<Vector3>();
				}
				m_curvePoints.Add(ParseHelper.GetValueAsVector3(reader));
				return true;
		}
		return false;
	}

	public static ModelScene3DRulerAnimation ParseXml(XmlReader reader)
	{
		ModelScene3DRulerAnimation result = new ModelScene3DRulerAnimation();
		result.ParseChildren(reader);
		return result;
	}
}
