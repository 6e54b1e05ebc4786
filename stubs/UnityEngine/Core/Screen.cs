// Stand-in for the Unity engine: Screen (1920x1080 at 96 dpi) of a headless desktop.
namespace UnityEngine
{
	public enum FullScreenMode
	{
		ExclusiveFullScreen = 0,
		FullScreenWindow = 1,
		MaximizedWindow = 2,
		Windowed = 3
	}

	public enum ScreenOrientation
	{
		Unknown = 0,
		Portrait = 1,
		PortraitUpsideDown = 2,
		LandscapeLeft = 3,
		LandscapeRight = 4,
		AutoRotation = 5,
		Landscape = 3
	}

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }

		public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
	}

	public static class Screen
	{
		internal const int DefaultWidth = 1920;
		internal const int DefaultHeight = 1080;

		static int s_width = DefaultWidth;
		static int s_height = DefaultHeight;
		static FullScreenMode s_mode = FullScreenMode.FullScreenWindow;
		// as in the engine, a change of resolution or mode takes effect when the current frame is finished
		static FullScreenMode? s_pendingMode;

		public static int width => s_width;

		public static int height => s_height;

		public static float dpi => 96f;

		public static bool fullScreen
		{
			get => s_mode != FullScreenMode.Windowed;
			set => s_pendingMode = value ? (s_mode == FullScreenMode.Windowed ? FullScreenMode.FullScreenWindow : s_mode) : FullScreenMode.Windowed;
		}

		public static FullScreenMode fullScreenMode
		{
			get => s_mode;
			set => s_pendingMode = value;
		}

		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;

		public static Resolution currentResolution => new Resolution { width = s_width, height = s_height, refreshRate = 60 };

		/// <summary>
		/// A fixed list of three 60 Hz modes, unlike Unity, which lists the modes the monitor
		/// supports.
		/// </summary>
		public static Resolution[] resolutions => new[]
		{
			new Resolution { width = 1280, height = 720, refreshRate = 60 },
			new Resolution { width = 1600, height = 900, refreshRate = 60 },
			new Resolution { width = DefaultWidth, height = DefaultHeight, refreshRate = 60 }
		};

		public static void SetResolution(int width, int height, bool fullscreen) => SetResolution(width, height, fullscreen ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed);

		public static void SetResolution(int width, int height, FullScreenMode fullscreenMode)
		{
			// Width and height change at once here, so Screen.width gives the new size in the same
			// frame and only the mode waits for EndFrame; Unity delays the size change to the end
			// of the frame too.
			if (width > 0)
				s_width = width;
			if (height > 0)
				s_height = height;
			s_pendingMode = fullscreenMode;
		}

		internal static void EndFrame()
		{
			s_mode = s_pendingMode ?? s_mode;
			s_pendingMode = null;
		}

		internal static void Reset()
		{
			s_width = DefaultWidth;
			s_height = DefaultHeight;
			s_mode = FullScreenMode.FullScreenWindow;
			s_pendingMode = null;
			orientation = ScreenOrientation.LandscapeLeft;
		}
	}
}
