/// <summary>
/// Unit of the model lengths; none means the model did not say (read as millimetres).
/// </summary>
public enum MeasureUnit
{
	none,
	mm,
	cm,
	dm,
	m
}
