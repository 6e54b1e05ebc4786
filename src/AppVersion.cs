using System;

/// <summary>
/// One build of an application: its application key (an AppVersionControl name), its version
/// text, its build time (a Windows file time as text), whether it forces the update of older
/// builds, and its download address.
/// </summary>
[Serializable]
public class AppVersion
{
	public string _app = string.Empty;
	public string _version = string.Empty;
	public string _timestamp = "0";
	public bool _forceUpdate = false;
	public string _downloadLink = string.Empty;

	public DateTime GetBuildDate()
	{
		long fileTime;
		if (long.TryParse(_timestamp, out fileTime))
			return DateTime.FromFileTime(fileTime);
		return DateTime.MinValue;
	}
}
