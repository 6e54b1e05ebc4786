using System;

/// <summary>
/// A publication mail: the link to send and to whom (recipients separated by ';').
/// </summary>
[Serializable]
public class ModelBackEndMail : ModelBackEndGeneric<ModelBackEndMail>
{
	public string language = string.Empty;
	public string pubCode = string.Empty;
	public string pubUrl = string.Empty;
	public string recipients = string.Empty;
}
