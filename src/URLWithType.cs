using System;

/// <summary>
/// A media address of a project with its MIME type (e.g. "image/png", "application/pdf").
/// </summary>
[Serializable]
public class URLWithType
{
	public string url = string.Empty;
	public string extension = string.Empty;

	public override string ToString()
	{
		return url + " (" + extension + ")";
	}
}
