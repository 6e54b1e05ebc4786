using System;

/// <summary>
/// A file stored on the back end (media, thumbnail, loading image). While an upload runs,
/// progress goes from 0 to 100 and storageId is empty; -1 means the upload failed.
/// </summary>
[Serializable]
public class ModelBackEndAttachments : ModelBackEndGeneric<ModelBackEndAttachments>
{
	public int id;
	public string name = string.Empty;
	public string storageId = string.Empty;
	public string mimeType = string.Empty;
	public float progress = 100f;
}
