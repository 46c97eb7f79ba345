/*
 * Gathers recent .txt logs from the app data folder and from two log folders under the application
 * base directory. It packs them, together with a generated system-information text, into a zip in
 * the user's Documents folder. Both public compress methods follow the same steps: check the app
 * data folder, take up to ten newest logs per folder, show an alert when none exist, write the
 * archive, and show any exception as an alert. One method returns the zip path and the other
 * reveals the zip in File Explorer. System details come from the Windows registry, WMI and
 * Environment.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Management;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Win32;

namespace LantaVia.Utils
{
    public class LogFileCompressor
    {
        /// <summary>
        /// Neither compress method goes on unless this folder exists, even when the other two
        /// folders hold logs.
        /// </summary>
        private readonly string _appDataPath = Microsoft.Maui.Storage.FileSystem.Current.AppDataDirectory;
        /// <summary>
        /// This folder and the next may be missing; GetLatestLogFiles then yields nothing for them.
        /// </summary>
        private readonly string _additionalLiveClassesLogFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LiveClasses", "logs");
        private readonly string _additionalVideoPlayerLogFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Player", "logs");
        public LogFileCompressor()
        {

        }

        /// <summary>
        /// Returns the full zip path, or an empty string when the app data folder is missing, no
        /// logs exist, or writing fails, so callers must check for empty.
        /// </summary>
        public async Task<string> CompressAndSaveLatestLogsAndReturnPath(string userId)
        {
            if (!Directory.Exists(_appDataPath))
            {
                Console.WriteLine("Log directory does not exist.");
                return string.Empty;
            }

            // Up to thirty files in total: ten per folder, newest first within each folder.
            var logFiles = GetLatestLogFiles(_appDataPath, 10)
                .Concat(GetLatestLogFiles(_additionalLiveClassesLogFolder, 10))
                .Concat(GetLatestLogFiles(_additionalVideoPlayerLogFolder, 10))
                .ToList();
            if (logFiles.Count == 0)
            {
                Console.WriteLine("No log files found.");
                // DisplayAlert is a UI call, so it is dispatched to the main thread whatever
                // thread runs this method.
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    await Shell.Current.DisplayAlert("Information", "No Log files found", "OK");
                });
                return string.Empty;
            }

            string documentsPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            // Dots separate the time parts, as in 14.05.09, because colons are not valid in
            // Windows file names. Two calls in the same second build the same name, and Create
            // mode then throws because the file exists, which ends in the catch.
            string zipName = $"log_{userId}_{DateTime.Now:yyyy-MM-dd_HH.mm.ss}.zip";
            string tempZipPath = Path.Combine(documentsPath, zipName);

            try
            {
                // Disposing the archive writes the zip's central directory, so the path is a
                // readable zip only after this block ends.
                using (var zip = ZipFile.Open(tempZipPath, ZipArchiveMode.Create))
                {
                    foreach (var logFile in logFiles)
                    {
                        string fileName = Path.GetFileName(logFile);
                        var entry = zip.CreateEntry(fileName);

                        // FileShare.ReadWrite lets a log that a running logger still holds open
                        // for writing be copied instead of failing with a sharing violation.
                        using (var entryStream = entry.Open())
                        using (var fileStream = new FileStream(logFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        {
                            await fileStream.CopyToAsync(entryStream);
                        }
                    }

                    // Get system info
                    string systemInfo = GetSystemInfo();

                    // Add system info to zip
                    var systemInfoEntry = zip.CreateEntry("SystemInfo.txt");
                    // The writer is disposed before the archive, so its buffered text reaches the
                    // entry.
                    using (var entryStream = systemInfoEntry.Open())
                    using (var writer = new StreamWriter(entryStream))
                    {
                        writer.Write(systemInfo);
                    }
                }


                return tempZipPath;
            }
            catch (Exception e)
            {

                // Any failure here, whether from file access, WMI or the registry, is shown to the
                // user and logged, and control then falls through to the empty-string return.
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    await Shell.Current.DisplayAlert("Warning", e.Message, "OK");
                });
                Console.WriteLine(e.Message);
            }
            return string.Empty;
        }
        /// <summary>
        /// Same steps as CompressAndSaveLatestLogsAndReturnPath, but on success it reveals the zip
        /// in File Explorer instead of returning the path.
        /// </summary>
        public async Task CompressAndSaveLatestLogs(string userId)
        {
            if (!Directory.Exists(_appDataPath))
            {
                Console.WriteLine("Log directory does not exist.");
                return;
            }

            var logFiles = GetLatestLogFiles(_appDataPath, 10)
                .Concat(GetLatestLogFiles(_additionalLiveClassesLogFolder, 10))
                .Concat(GetLatestLogFiles(_additionalVideoPlayerLogFolder, 10))
                .ToList();
            if (logFiles.Count == 0)
            {
                Console.WriteLine("No log files found.");
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    await Shell.Current.DisplayAlert("Information", "No Log files found", "OK");
                });
                return;
            }

            string documentsPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            string zipName = $"log_{userId}_{DateTime.Now:yyyy-MM-dd_HH.mm.ss}.zip";
            string tempZipPath = Path.Combine(documentsPath, zipName);

            try
            {
                using (var zip = ZipFile.Open(tempZipPath, ZipArchiveMode.Create))
                {
                    foreach (var logFile in logFiles)
                    {
                        string fileName = Path.GetFileName(logFile);
                        var entry = zip.CreateEntry(fileName);

                        using (var entryStream = entry.Open())
                        using (var fileStream = new FileStream(logFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        {
                            await fileStream.CopyToAsync(entryStream);
                        }
                    }

                    // Get system info
                    string systemInfo = GetSystemInfo();

                    // Add system info to zip
                    var systemInfoEntry = zip.CreateEntry("SystemInfo.txt");
                    using (var entryStream = systemInfoEntry.Open())
                    using (var writer = new StreamWriter(entryStream))
                    {
                        writer.Write(systemInfo);
                    }
                }

                await OpenZipFile(tempZipPath);
            }
            catch (Exception e)
            {

                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    await Shell.Current.DisplayAlert("Warning", e.Message, "OK");
                });
                Console.WriteLine(e.Message);
            }
        }
        /// <summary>
        /// Registry.GetValue returns the given default when a value is absent and null when the key
        /// is absent. Absent values therefore give "Unknown Unknown", and an absent key gives the
        /// fallback text.
        /// </summary>
        private static string GetWindowsVersion()
        {
            string productName = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ProductName", "Unknown")?.ToString();
            string releaseId = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", "DisplayVersion", "Unknown")?.ToString();

            if (!string.IsNullOrEmpty(productName) && !string.IsNullOrEmpty(releaseId))
            {
                return $"{productName} {releaseId}";
            }

            return "Unknown Windows Version";
        }
        /// <summary>
        /// Searches only the folder's top level for *.txt files, ordered by last write time with
        /// the newest first. A missing folder yields an empty sequence instead of throwing.
        /// </summary>
        private IEnumerable<string> GetLatestLogFiles(string folderPath, int maxFiles)
        {
            return !Directory.Exists(folderPath)
                ? Enumerable.Empty<string>()
                : Directory.GetFiles(folderPath, "*.txt")
                      .OrderByDescending(File.GetLastWriteTime)
                      .Take(maxFiles);
        }
        /// <summary>
        /// Integer division truncates to whole megabytes: 17,179,869,184 bytes / 1,048,576 = 16384.
        /// If the query returns several rows, the last one wins; if it returns none, the result is
        /// 0.
        /// </summary>
        private static ulong GetTotalRAM()
        {
            ulong totalRAM = 0;
            using (var searcher = new ManagementObjectSearcher("SELECT TotalPhysicalMemory FROM Win32_ComputerSystem"))
            {
                foreach (var obj in searcher.Get())
                {
                    totalRAM = Convert.ToUInt64(obj["TotalPhysicalMemory"]) / (1024 * 1024); // Convert bytes to MB
                }
            }
            return totalRAM;
        }
        /// <summary>
        /// Builds the text stored as SystemInfo.txt, with CRLF line breaks so it reads correctly in
        /// Windows editors.
        /// </summary>
        private string GetSystemInfo()
        {
            return $"System Info - {DateTime.Now}\r\n" +
                   $"---------------------------------\r\n" +
                   $"OS: {GetWindowsVersion()}\r\n" +
                   $"Machine Name: {Environment.MachineName}\r\n" +
                   $"Processor Count: {Environment.ProcessorCount}\r\n" +
                   $"System Directory: {Environment.SystemDirectory}\r\n" +
                   $"User Name: {Environment.UserName}\r\n" +
                   $"RAM: {GetTotalRAM()}\r\n" +
                   $".NET Version: {Environment.Version}\r\n" +
                   $"---------------------------------";
        }

        /// <summary>
        /// Any exception caught here is logged and shown as an alert on the main thread.
        /// </summary>
        private async Task OpenZipFile(string tempZipPath)
        {
            try
            {
                OpenFolderAndHighlightFile(tempZipPath);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    await Shell.Current.DisplayAlert("Warning", e.Message, "OK");
                });
            }
        }
        /// <summary>
        /// An empty path or a missing file is only logged, and no window opens. The /select switch
        /// opens the containing folder with the file highlighted, and the quotes keep paths with
        /// spaces as one argument.
        /// </summary>
        public async Task OpenFolderAndHighlightFile(string filePath)
        {
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
            {
                Console.WriteLine("File not found.");
                return;
            }

            try
            {
                // Open File Explorer with the file selected
                Process.Start(new ProcessStartInfo
                {
                    FileName = "explorer",
                    Arguments = $"/select,\"{filePath}\"",
                    UseShellExecute = true
                });
            }
            catch (Exception e)
            {
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    await Shell.Current.DisplayAlert("Warning", e.Message, "OK");
                });
            }
        }
    }
}
