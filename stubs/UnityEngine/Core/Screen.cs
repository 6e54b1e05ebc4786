// Stand-in for the Unity engine: Screen (1920x1080 at 96 dpi), Cursor and SystemInfo of a headless desktop.
using System;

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

		public static int width => s_width;

		public static int height => s_height;

		public static float dpi => 96f;

		public static bool fullScreen
		{
			get => s_mode != FullScreenMode.Windowed;
			set => s_mode = value ? (s_mode == FullScreenMode.Windowed ? FullScreenMode.FullScreenWindow : s_mode) : FullScreenMode.Windowed;
		}

		public static FullScreenMode fullScreenMode
		{
			get => s_mode;
			set => s_mode = value;
		}

		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;

		public static bool autorotateToPortrait { get; set; }
		public static bool autorotateToPortraitUpsideDown { get; set; }
		public static bool autorotateToLandscapeLeft { get; set; } = true;
		public static bool autorotateToLandscapeRight { get; set; } = true;

		public static int sleepTimeout { get; set; } = -2;

		public static float brightness { get; set; } = 1f;

		public static Rect safeArea => new Rect(0f, 0f, s_width, s_height);

		public static Resolution currentResolution => new Resolution { width = s_width, height = s_height, refreshRate = 60 };

		public static Resolution[] resolutions => new[]
		{
			new Resolution { width = 1280, height = 720, refreshRate = 60 },
			new Resolution { width = 1600, height = 900, refreshRate = 60 },
			new Resolution { width = DefaultWidth, height = DefaultHeight, refreshRate = 60 }
		};

		public static void SetResolution(int width, int height, bool fullscreen) => SetResolution(width, height, fullscreen ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed);

		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate) => SetResolution(width, height, fullscreen);

		public static void SetResolution(int width, int height, FullScreenMode fullscreenMode)
		{
			if (width > 0)
				s_width = width;
			if (height > 0)
				s_height = height;
			s_mode = fullscreenMode;
		}

		public static void SetResolution(int width, int height, FullScreenMode fullscreenMode, int preferredRefreshRate) => SetResolution(width, height, fullscreenMode);

		internal static void Reset()
		{
			s_width = DefaultWidth;
			s_height = DefaultHeight;
			s_mode = FullScreenMode.FullScreenWindow;
			orientation = ScreenOrientation.LandscapeLeft;
		}
	}

	public enum CursorLockMode
	{
		None = 0,
		Locked = 1,
		Confined = 2
	}

	public enum CursorMode
	{
		Auto = 0,
		ForceSoftware = 1
	}

	public static class Cursor
	{
		public static bool visible { get; set; } = true;

		public static CursorLockMode lockState { get; set; } = CursorLockMode.None;

		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
	}

	public enum DeviceType
	{
		Unknown = 0,
		Handheld = 1,
		Console = 2,
		Desktop = 3
	}

	public enum OperatingSystemFamily
	{
		Other = 0,
		MacOSX = 1,
		Windows = 2,
		Linux = 3
	}

	public static class SystemInfo
	{
		public const string unsupportedIdentifier = "n/a";

		public static DeviceType deviceType => DeviceType.Desktop;

		public static string deviceModel => "Headless PC";

		public static string deviceName => "headless";

		public static string deviceUniqueIdentifier => "00000000000000000000000000000000";

		public static string operatingSystem => "Windows 10  (10.0.0) 64bit";

		public static OperatingSystemFamily operatingSystemFamily => OperatingSystemFamily.Windows;

		public static int systemMemorySize => 16384;

		public static string processorType => "Headless CPU";

		public static int processorCount => 8;

		public static string graphicsDeviceName => "Headless";

		public static string graphicsDeviceVendor => "Headless";

		public static string graphicsDeviceVersion => "Headless";

		public static int graphicsMemorySize => 4096;

		public static int maxTextureSize => 16384;

		public static bool supportsVibration => false;

		public static float batteryLevel => -1f;
	}
}
