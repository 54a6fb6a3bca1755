using System;
using Windows.Media;

namespace BlueMusic.Services;

/// <summary>
/// A desktop window has no CoreWindow, so its media controls come through the interop call for
/// a window handle.
/// </summary>
internal static class SmtcNativeInterop
{
    public static SystemMediaTransportControls GetForWindow(IntPtr hwnd)
        => SystemMediaTransportControlsInterop.GetForWindow(hwnd);
}
