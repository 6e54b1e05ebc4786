/// <summary>
/// Which edge of a floating panel meets its line: the left or right edge nearest the start point,
/// the top or bottom middle, or the left/right middle.
/// </summary>
public enum AttachPanelPoint
{
	LeftRight,
	TopBottomMiddle,
	LeftRightMiddle
}
