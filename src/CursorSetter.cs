using UnityEngine;

/// <summary>
/// Holds the mouse cursor shape chosen by the camera controls. The shape is kept as state; the
/// standard cursor is the reset value.
/// </summary>
public static class CursorSetter
{
	public enum CursorType
	{
		Standard,
		Translation,
		Rotation,
		Zoom,
		RotationAxis
	}

	private static CursorType _currentTypeCursor = CursorType.Standard;
	public static CursorType CurrentTypeCursor { get { return _currentTypeCursor; } }

	public static void ChangeCursor(CursorType type)
	{
		_currentTypeCursor = type;
	}

	public static void ResetCursor()
	{
		ChangeCursor(CursorType.Standard);
	}
}
