/// <summary>
/// Kind of a back-end project; the name is sent to the hosting page as is.
/// </summary>
public enum ProjectType
{
	Player,
	Manuel,
	Playlist
}
