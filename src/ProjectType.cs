/// <summary>
/// Kind of a back-end project; the name is sent to the hosting page as is.
/// </summary>
public enum ProjectType
{
	Player,
	Manuel,
	/// <summary> A player seen as the playlist of its sequences (the preview's name for it). </summary>
	Playlist = Player
}
