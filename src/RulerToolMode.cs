/// <summary>
/// Measuring tool of the ruler module. The integer values are bound to the tool toggles of the UI
/// (FooterControlsViewExternalViewer.OnClickOnChangeToolMode casts the int it receives).
/// </summary>
public enum RulerToolMode
{
	None = 0,
	Default = 1,
	Radius = 2,
	Line = 3,
	BetweenPoints = 4,
	Curve = 5,
	Diameter = 6,
	Angle = 7
}
