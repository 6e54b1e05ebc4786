using System;

/// <summary>
/// The share link of a project: its code and its access settings.
/// </summary>
[Serializable]
public class ModelBackEndPublication : ModelBackEndGeneric<ModelBackEndPublication>
{
	public int id;
	public string pubCode = string.Empty;
	public string access = string.Empty;
	public bool expires;
	public string delay = string.Empty;
	public bool hasPassword;
	public bool contractUnlimited = false;
}
