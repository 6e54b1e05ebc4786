using System;

/// <summary>
/// What players and manuals share on the back end: identity, owner, texts, thumbnail,
/// publication and the time of the last change.
/// </summary>
[Serializable]
public abstract class ModelBackEndAbstractPlayerManuel
{
	public int id;
	public string ownerId = string.Empty;
	public string name = string.Empty;
	public string description = string.Empty;
	public string language = "fr";
	public ModelBackEndAttachments thumbnail;
	public bool published;
	public ModelBackEndPublication publication;
	public double lastUpdated;

	public abstract ProjectType GetProjectType();
}
