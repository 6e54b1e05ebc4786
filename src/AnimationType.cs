/// <summary>
/// Kind of a step animation (ModelScene3DAnimation.GetAnimationType). The ExternalViewer pages look
/// animations up by type (cross-section, exploded view, rulers, annotations).
/// </summary>
public enum AnimationType
{
	None,
	Translate,
	Material,
	CrossSection,
	Exploded,
	Ruler,
	Annotation
}
