/// <summary>
/// Which edges the edge module highlights under the pointer.
/// </summary>
public enum EdgeSelectionType
{
	Default,
	Circle,
	StraightLine,
	BetweenPoints,
	NonStraightLine
}
