/*
 * Sets how a WinUI window may be captured, through the Win32 SetWindowDisplayAffinity call. The
 * window's native handle is looked up, the chosen DisplayAffinityType is mapped to its Win32
 * constant, and that flag is applied to the window.
 */
using WinRT.Interop;
using Microsoft.UI.Xaml;
using System.Runtime.InteropServices;
using Microsoft.Maui.Graphics;
namespace LantaVia.Utils;
public static class AffinityHelper
{
    private const uint WDA_NONE = 0x00000000;
    private const uint WDA_MONITOR = 0x00000001;
    private const uint WDA_EXCLUDEFROMCAPTURE = 0x00000011;

    [DllImport("user32.dll", SetLastError = true)]
    private static extern bool SetWindowDisplayAffinity(IntPtr hwnd, uint dwAffinity);

    public static void SetDisplayAffinity(this Microsoft.UI.Xaml.Window window, DisplayAffinityType affinityType)
    {
        var hwnd = GetWindowHandle(window);

        // A window with no native handle yet is skipped, and nothing is changed.
        if (hwnd == IntPtr.Zero)
            return;

        uint affinity = affinityType switch
        {
            DisplayAffinityType.None => WDA_NONE,
            DisplayAffinityType.Monitor => WDA_MONITOR,
            DisplayAffinityType.ExcludeFromCapture => WDA_EXCLUDEFROMCAPTURE,
            _ => WDA_NONE
        };

        SetWindowDisplayAffinity(hwnd, affinity);
    }
    private static IntPtr GetWindowHandle(Microsoft.UI.Xaml.Window window)
    {
        var hwnd = WindowNative.GetWindowHandle(window);
        return hwnd;
    }
}

public enum DisplayAffinityType
{
    None,
    Monitor,
    ExcludeFromCapture,
}
