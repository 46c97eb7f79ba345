using System.Diagnostics;

namespace LantaVia.Utils;

public static class ProgramVisibilityDetector
{
    private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(60);

    /// <summary>
    /// Waits until the started program is up and responding (its main window, where it has
    /// one), for at most a minute; false if it exited or never came up.
    /// </summary>
    public static async Task<bool> DetectVisiblity(Process? process)
    {
        if (process == null)
            return false;
        var started = DateTime.UtcNow;
        while (DateTime.UtcNow - started < Timeout)
        {
            try
            {
                process.Refresh();
                if (process.HasExited)
                    return false;
                if (process.MainWindowHandle != IntPtr.Zero || (OperatingSystem.IsLinux() && process.Responding))
                    return true;
            }
            catch (InvalidOperationException)
            {
                return false;
            }
            await Task.Delay(250);
        }
        return false;
    }
}
