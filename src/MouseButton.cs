/// <summary>
/// Mouse buttons numbered 0 for left, 1 right, 2 middle.
/// </summary>
public enum MouseButton
{
    LeftMouse = 0,
    RightMouse = 1,
    MiddleMouse = 2
}
