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
		public UnityException(string message, Exception innerException) : base(message, innerException) { }
	}

	public class MissingReferenceException : Exception
	{
		public MissingReferenceException() { }
		public MissingReferenceException(string message) : base(message) { }
	}

	public class MissingComponentException : Exception
	{
		public MissingComponentException() { }
		public MissingComponentException(string message) : base(message) { }
	}

	public class UnassignedReferenceException : Exception
	{
		public UnassignedReferenceException() { }
		public UnassignedReferenceException(string message) : base(message) { }
	}

	public static class Debug
	{
		static readonly object s_lock = new object();

		public static bool isDebugBuild => false;

		public static bool developerConsoleVisible { get; set; }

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

		public static void Log(object message, Object context) => Write(LogType.Log, Str(message));

		public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(CultureInfo.InvariantCulture, format, args));

		public static void LogFormat(Object context, string format, params object[] args) => LogFormat(format, args);

		public static void LogWarning(object message) => Write(LogType.Warning, Str(message));

		public static void LogWarning(object message, Object context) => Write(LogType.Warning, Str(message));

		public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(CultureInfo.InvariantCulture, format, args));

		public static void LogWarningFormat(Object context, string format, params object[] args) => LogWarningFormat(format, args);

		public static void LogError(object message) => Write(LogType.Error, Str(message));

		public static void LogError(object message, Object context) => Write(LogType.Error, Str(message));

		public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(CultureInfo.InvariantCulture, format, args));

		public static void LogErrorFormat(Object context, string format, params object[] args) => LogErrorFormat(format, args);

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
					at = " (" + s + ")";
					break;
				}
			}
			Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message + at, trace);
		}

		public static void LogAssertion(object message) => Write(LogType.Assert, Str(message));

		public static void Assert(bool condition)
		{
			if (!condition)
				Write(LogType.Assert, "Assertion failed");
		}

		public static void Assert(bool condition, object message)
		{
			if (!condition)
				Write(LogType.Assert, Str(message));
		}

		public static void Assert(bool condition, string message)
		{
			if (!condition)
				Write(LogType.Assert, message);
		}

		public static void Assert(bool condition, object message, Object context) => Assert(condition, message);

		public static void AssertFormat(bool condition, string format, params object[] args)
		{
			if (!condition)
				Write(LogType.Assert, string.Format(CultureInfo.InvariantCulture, format, args));
		}

		// nothing is drawn headless
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest) { }

		public static void Break() { }

		public static void ClearDeveloperConsole() { }
	}
}
