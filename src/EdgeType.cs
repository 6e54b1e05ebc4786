/// <summary>
/// Geometry kind of one edge read from the converted model (EdgeGltf._type).
/// </summary>
public enum EdgeType
{
	None,
	Line,
	CurveTft,
	Polyline,
	Circle,
	Ellipse,
	Parabol
}
