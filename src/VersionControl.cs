using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The list of builds of the applications (JsonUtility). The local file in Resources lists the
/// running build; the server's list holds every application, so it also gives the download links.
/// </summary>
[Serializable]
public class VersionControl
{
	public List<AppVersion> _appVersions = new List<AppVersion>();

	/// <summary>
	/// Application of the running platform and mode: Android builds are the Android preview, the
	/// preview and VR sandbox modes the VR preview, the external viewer its own client, and the
	/// global, step editor and model viewer modes the editor client.
	/// </summary>
	public static AppVersionControl GetCurrentApp()
	{
		if (Application.platform == RuntimePlatform.Android)
			return AppVersionControl.PreviewAndroid;
		if (AbstractControler.IsPreviewMode || AbstractControler.IsPreviewSandBoxVRMode)
			return AppVersionControl.PreviewVR;
		if (AbstractControler.IsExternalViewerMode)
			return AppVersionControl.ExternalViewerPC;
		if (Application.platform == RuntimePlatform.WebGLPlayer)
			return AppVersionControl.Global;
		return AppVersionControl.EditorPC;
	}

	/// <summary>
	/// Resources path of the local version file of the running application.
	/// </summary>
	public static string GetAppVersionNameForCurrentPlatformAndMode()
	{
		return AbstractControler.VERSIONCONTROL + "/" + GetCurrentApp().ToString();
	}

	/// <summary>
	/// Newest build of the running application (by build time), or null when the list has none.
	/// </summary>
	public AppVersion GetLastAppVersion()
	{
		return GetLastAppVersion(GetCurrentApp());
	}

	public AppVersion GetLastAppVersion(AppVersionControl app)
	{
		AppVersion last = null;
		if (_appVersions == null)
			return null;
		foreach (AppVersion version in _appVersions)
		{
			if (version == null || version._app != app.ToString())
				continue;
			if (last == null || version.GetBuildDate() >= last.GetBuildDate())
				last = version;
		}
		return last;
	}

	/// <summary>
	/// True when a build of the running application newer than currentDate forces the update.
	/// </summary>
	public bool HasForceUpdateToDo(DateTime currentDate)
	{
		if (_appVersions == null)
			return false;
		string app = GetCurrentApp().ToString();
		return _appVersions.Exists(v => v != null && v._app == app && v._forceUpdate && v.GetBuildDate() > currentDate);
	}

	public string GetDownloadLink()
	{
		return GetDownloadLink(GetCurrentApp());
	}

	public string GetDownloadLink(AppVersionControl app)
	{
		AppVersion version = GetLastAppVersion(app);
		return version != null ? version._downloadLink : string.Empty;
	}
}
