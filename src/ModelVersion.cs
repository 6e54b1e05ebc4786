/// <summary>
/// Versions of a converted model the conversion server can deliver; the lower-case name is the
/// fileType of the download request.
/// </summary>
public enum ModelVersion
{
	SD,
	MD,
	HD,
	XML
}
