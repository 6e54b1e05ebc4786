// Stand-in for the Unity engine: ScreenCapture (the headless screen is never drawn: a blank screen-sized texture).
using System;

namespace UnityEngine
{
	public static class ScreenCapture
	{
		public static Texture2D CaptureScreenshotAsTexture() => CaptureScreenshotAsTexture(1);

		public static Texture2D CaptureScreenshotAsTexture(int superSize)
		{
			if (superSize < 1) superSize = 1;
			int w = Screen.width * superSize, h = Screen.height * superSize;
			Texture2D tex = new Texture2D(w, h, TextureFormat.RGB24, false);
			tex.ReadPixels(new Rect(0f, 0f, w, h), 0, 0);
			return tex;
		}
	}
}
