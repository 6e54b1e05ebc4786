/// <summary>
/// Kind of entity picked on a part for a measure (EntityParameters.type).
/// </summary>
public enum EntityType
{
	Point,
	Face,
	Circle,
	Line,
	Curve
}
