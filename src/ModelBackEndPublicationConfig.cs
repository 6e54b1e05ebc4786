using System;

/// <summary>
/// Access settings sent for a publication: expiry (delay in days) and password.
/// </summary>
[Serializable]
public class ModelBackEndPublicationConfig : ModelBackEndGeneric<ModelBackEndPublicationConfig>
{
	public bool expires;
	public string delay = string.Empty;
	public string access = string.Empty;
	public string pwd = string.Empty;
}
