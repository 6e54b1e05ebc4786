// Stand-in for the Unity engine: Debug (one line per message on standard output) and the engine's exceptions.
using System;
using System.Globalization;

namespace UnityEngine
{
	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4
	}

	public class UnityException : Exception
	{
		public UnityException() { }
		public UnityException(string message) : base(message) { }
	}

	public class MissingReferenceException : Exception
	{
		public MissingReferenceException() { }
		public MissingReferenceException(string message) : base(message) { }
	}

	public static class Debug
	{
		static readonly object s_lock = new object();

		internal static void Write(LogType type, string text, string stackTrace = "")
		{
			string line;
			switch (type)
			{
				case LogType.Warning: line = "Warning: " + text; break;
				case LogType.Error: line = "Error: " + text; break;
				case LogType.Assert: line = "Assertion failed: " + text; break;
				case LogType.Exception: line = "Exception: " + text; break;
				default: line = text; break;
			}
			lock (s_lock)
				Console.Out.WriteLine(line.Replace("\r", "").Replace("\n", " | "));
			Application.RaiseLog(text, stackTrace, type);
		}

		static string Str(object message) => message == null ? "Null" : Convert.ToString(message, CultureInfo.InvariantCulture);

		public static void Log(object message) => Write(LogType.Log, Str(message));

		public static void LogWarning(object message) => Write(LogType.Warning, Str(message));

		public static void LogError(object message) => Write(LogType.Error, Str(message));

		public static void LogException(Exception exception) => LogException(exception, null);

		public static void LogException(Exception exception, Object context)
		{
			if (exception == null)
				return;
			string at = "";
			string trace = exception.StackTrace ?? "";
			foreach (string l in trace.Split('\n'))
			{
				string s = l.Trim();
				if (s.Length > 0)
				{
					// Only the first stack frame goes into the printed line, unlike Unity's
					// console entry, which shows the whole trace.
					at = " (" + s + ")";
					break;
				}
			}
			Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message + at, trace);
		}
	}
}
