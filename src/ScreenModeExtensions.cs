/*
 * Shorthand checks for whether a ScreenMode value is exactly FullScreen or Windowed.
 */
using UnityEngine;

public static class ScreenModeExtensions
{
    public static bool IsFullScreen(this ScreenMode mode)
    {
        return mode == ScreenMode.FullScreen;
    }

    public static bool IsWindowed(this ScreenMode mode)
    {
        return mode == ScreenMode.Windowed;
    }
}
