/*
 * Force-closes helper processes named in AppConstants: every process named VIEWER_NAME or
 * PLAYER_NAME, then the first process whose name contains LIVE_CLASS_NAME. All the kills share one
 * try block, so the first exception skips the remaining kills and is written to the console.
 */
using System;
using System.Management;
using System.Diagnostics;
using LantaVia.Constants;


namespace LantaVia.Utils
{
    public class GenericUtils
    {
        public static void CloseChildProcesses()
        {
            try
            {
                //kill viewer processes
                Process[] processes = Process.GetProcessesByName(AppConstants.VIEWER_NAME);
                if (processes.Length > 0)
                {
                    foreach (var process in processes)
                    {
                        process.Kill();
                    }
                }
                //kill player processes
                Process[] processes2 = Process.GetProcessesByName(AppConstants.PLAYER_NAME);
                if (processes2.Length > 0)
                {
                    foreach (var process in processes2)
                    {
                        process.Kill();
                    }
                }

                var allProcesses = Process.GetProcesses();
                // Unlike the two exact-name lookups above, this is a substring match over all
                // processes, and only the first match is killed.
                var filteredProcesses = allProcesses.Where(e => e.ProcessName.Contains(AppConstants.LIVE_CLASS_NAME)).ToArray();
                if (filteredProcesses.Length > 0)
                {
                    Process process = filteredProcesses.First();
                    process.Kill();
                }
            }
            catch (Exception ex)
            {
                Console.Write(ex.Message);
            }
        }
    }

}
