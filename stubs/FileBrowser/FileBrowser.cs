// Stand-in for a file-browser plug-in (open and save dialogs): a dialog answers with the path that the driver's
// `file <path>` command gave before it, or is cancelled when none was given.
using System.Collections;

public static class FileBrowser
{
	static string s_answer;

	// whether the last dialog was answered (not cancelled), and the chosen path
	public static bool Success { get; private set; }
	public static string[] Result { get; private set; }

	public static IEnumerator WaitForLoadDialog(string initialPath = null)
	{
		return WaitForAnswer();
	}

	public static IEnumerator WaitForSaveDialog(string initialPath = null, string initialFilename = null)
	{
		return WaitForAnswer();
	}

	static IEnumerator WaitForAnswer()
	{
		yield return null;
		Success = !string.IsNullOrEmpty(s_answer);
		Result = Success ? new[] { s_answer } : new string[0];
		s_answer = null;
	}

	// `file <path>`: the answer of the next dialog (none: it is cancelled)
	internal static void DriverAnswer(string path)
	{
		s_answer = path;
	}
}
