/*
 * Starts a program directly, not through the shell; the result is nullable.
 */
using System.Diagnostics;

namespace LantaVia.Utils;

public class ProcessLauncher
{
    public Process? StartProcess(string fileName, string arguments)
    {
        return Process.Start(new ProcessStartInfo(fileName, arguments) { UseShellExecute = false });
    }
}
