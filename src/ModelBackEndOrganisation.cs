using System;

/// <summary>
/// The organisation of a user: its name, its loading image and the time of its last change.
/// </summary>
[Serializable]
public class ModelBackEndOrganisation : ModelBackEndGeneric<ModelBackEndOrganisation>
{
	public int id;
	public string label = string.Empty;
	public bool unlimited = false;
	public long lastUpdated;
	public ModelBackEndAttachments image;
}
