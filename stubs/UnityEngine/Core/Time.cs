// Stand-in for the Unity engine: Time (a frame is 1/60 s of game time, so runs are repeatable).
namespace UnityEngine
{
	public static class Time
	{
		internal const double FrameSeconds = 1.0 / 60.0;

		internal static int s_frameCount;
		internal static double s_time;
		internal static double s_unscaledTime;
		internal static double s_fixedTime;
		internal static float s_timeScale = 1f;
		internal static float s_fixedDeltaTime = 0.02f;
		internal static bool s_inFixedStep;

		public static float deltaTime => s_inFixedStep ? s_fixedDeltaTime : (float)FrameSeconds * s_timeScale;

		public static float time => s_inFixedStep ? (float)s_fixedTime : (float)s_time;

		/// <summary>
		/// Advances a fixed 1/60 s per frame, whatever the wall-clock time, unlike Unity, which
		/// reads the real clock.
		/// </summary>
		public static float realtimeSinceStartup => (float)s_unscaledTime;

		public static float fixedDeltaTime
		{
			get => s_fixedDeltaTime;
			set => s_fixedDeltaTime = value <= 0.0001f ? 0.0001f : value;
		}

		public static float maximumDeltaTime { get; set; } = 0.3333333f;

		internal static void Advance()
		{
			s_frameCount++;
			s_time += FrameSeconds * s_timeScale;
			s_unscaledTime += FrameSeconds;
		}

		internal static void Reset()
		{
			s_frameCount = 0;
			s_time = 0;
			s_unscaledTime = 0;
			s_fixedTime = 0;
			s_timeScale = 1f;
			s_fixedDeltaTime = 0.02f;
			s_inFixedStep = false;
			maximumDeltaTime = 0.3333333f;
		}
	}
}
