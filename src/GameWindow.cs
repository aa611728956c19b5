using System;
using UnityEngine;

public static class GameWindow
{
    /// <summary>
    /// Change window resolution and mode
    /// </summary>
    /// <param name="windowModeType">Window/FullScreen</param>
    public static void ChangeWindowMode(WindowModeType windowModeType)
    {
        // Windowed presets are fixed 16:9 sizes; fullscreen uses the monitor's current resolution.
        switch (windowModeType)
        {
            case WindowModeType.Window720p:
                Screen.SetResolution(1280,720,false);
                break;
            
            case WindowModeType.Window900p:
                Screen.SetResolution(1600,900,false);
                break;
            
            case WindowModeType.Window1080p:
                Screen.SetResolution(1920,1080,false);
                break;
            
            case WindowModeType.Fullscreen:
                int w = Screen.currentResolution.width;
                int h = Screen.currentResolution.height;
                Screen.SetResolution(w,h,true);
                break;
            
            default:
                // Unknown enum values throw instead of leaving the window unchanged.
                throw new ArgumentOutOfRangeException();
        }
    }
    
    /// <summary>
    /// Change window resolution and mode according to toggle button state
    /// </summary>
    /// <param name="isFullscreen">is fullscreen mode</param>
    /// <param name="windowModeType">if fullscreen is false, game will into window mode(screen setting)</param>
    public static void ChangeFullscreen(bool isFullscreen, WindowModeType windowModeType)
    {
        // Fullscreen ignores windowModeType; it matters only when switching back to a window.
        if (isFullscreen)
        {
            int w = Screen.currentResolution.width;
            int h = Screen.currentResolution.height;
            Screen.SetResolution(w,h,true);
        }
        else
        {
            ChangeWindowMode(windowModeType);
        }
    }
}
