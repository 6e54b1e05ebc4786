using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// One edge of a part, as the converter describes it: points (lines, polylines, tessellated
/// curves), or a centre, radiuses, axes (_direction: the three columns of its frame) and start / end
/// points (circles and ellipses; the points are then computed by the edge module).
/// </summary>
[Serializable]
public class EdgeGltf
{
	[XmlAttribute("type")]
	public EdgeType _type = EdgeType.None;

	[XmlElement("Point")]
	public List<Vector3> _points = new List<Vector3>();

	[XmlElement("Center")]
	public Vector3 _center = Vector3.zero;

	[XmlElement("StartEndPoint")]
	public List<Vector3> _startEndPoints;

	[XmlElement("Direction")]
	public List<Vector4> _direction = new List<Vector4>();

	[XmlElement("Radius")]
	public List<float> _radiuses = new List<float>();

	public EdgeGltf()
	{
	}

	/// <summary>
	/// True when the edge holds enough data to be drawn.
	/// </summary>
	public bool IsValid()
	{
		switch (_type)
		{
			case EdgeType.Line:
			case EdgeType.CurveTft:
				return _points != null && _points.Count >= 2;
			case EdgeType.Polyline:
				return _points != null && _points.Count > 2;
			case EdgeType.Circle:
				return _direction != null && _direction.Count >= 3 && _radiuses != null && _radiuses.Count >= 1;
			case EdgeType.Ellipse:
				return _direction != null && _direction.Count >= 3 && _radiuses != null && _radiuses.Count >= 2;
			default:
				return false;
		}
	}
}
