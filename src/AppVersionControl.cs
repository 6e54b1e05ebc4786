/// <summary>
/// The applications whose builds are listed in the version files; the name is the application key
/// of an AppVersion entry.
/// </summary>
public enum AppVersionControl
{
	Global,
	EditorPC,
	PreviewPC,
	PreviewVR,
	PreviewAndroid,
	ExternalViewerPC
}
