/*
 * Starts the external video player for a downloaded course video and checks whether the player or
 * viewer processes are running. LaunchPlayerWithVideo runs a fixed sequence: check connectivity,
 * kill any running player, find the extracted video folder, and pick a device id. It then starts a
 * named-pipe server carrying the launch argument before starting the player executable. The pipe
 * server is kept in a field so the finalizer can stop it. Failures are shown to the user, logged,
 * and sent to the error reporter, and the method returns false.
 */
using System.Diagnostics;
using Downloader;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Storage;
using LantaVia.Extenstions;
using LantaVia.Storage;
using LantaVia.ViewModels.FunctionalityInterfaces;
using LantaVia.Views.CorePages.CourseDetails;
using LantaVia.Constants;
namespace LantaVia.Utils;

public class PlayerLauncher
{
    private ILogger<CourseDetails> logger;
    /// <summary>
    /// Holds the background task running the pipe server; nothing awaits it.
    /// </summary>
    private Task LauncherTask;
    private ProcessLauncher launcher;
    private UniqueIdHelper uniqueIdHelper;
    private ISmallDataStorage storage;
    private IErrorLogReporter errorLogReporter;
    /// <summary>
    /// Replaced on every launch; only the most recent server is stopped by the finalizer.
    /// </summary>
    private NamedPipeServer? pipeServer = null;
    
    public static bool IsPlayerRunning()
    {
        // Exact-name match without the .exe suffix; any running instance makes the result true.
        Process[] runningProcesses = Process.GetProcessesByName(AppConstants.PLAYER_NAME);
        Task.Run(() => { Task.Delay(300).Wait(); }).ConfigureAwait(false);
        return runningProcesses.Length > 0;
    }

    public static Task<bool> IsStudyMaterialOpen()
    {
        // Same exact-name check as IsPlayerRunning, but for the viewer, wrapped in an
        // already-completed task.
        Process[] runningProcesses = Process.GetProcessesByName(AppConstants.VIEWER_NAME);
        
        return Task.FromResult(runningProcesses.Length > 0);
    }
    
    public PlayerLauncher(ISmallDataStorage storage, ILogger<CourseDetails> logger,
        IErrorLogReporter logReporter, UniqueIdHelper uniqueIdHelper)
    {
        this.storage = storage;
        this.logger = logger;
        errorLogReporter = logReporter;
        this.uniqueIdHelper = uniqueIdHelper;
    }
    private void ForceQuitVideoPlayer()
    {
        try
        {
            var allProcesses = Process.GetProcesses();
            // Uses a substring match, so it also catches processes whose name merely contains the
            // player name, which the exact-name lookups elsewhere would miss.
            var filteredProcesses = allProcesses
                .Where(e => e.ProcessName.Contains(AppConstants.PLAYER_NAME)).ToArray();

            if (filteredProcesses.Length > 0)
            {
                // Every match is killed, so no earlier instance is left running.
                foreach (var process in filteredProcesses)
                {
                    process.Kill();
                    logger.LogDebug($"Killed process: {process.ProcessName} (ID: {process.Id})");
                }
            }
            else
            {
                logger.LogDebug("No Process found to kill");
            }
        }
        catch (Exception ex)
        {
            // A failing Kill ends the loop, so processes after it in the array are not attempted;
            // the error is only logged at debug level.
            logger.LogDebug(ex,"error killing the process");
        }
    }
    
    ~PlayerLauncher()
    {
        // Runs only when the garbage collector finalizes this object, so the timing of the server
        // stop is not predictable.
        pipeServer?.StopServer();
    }
    public async Task ShowNoInternetDialog()
    {
        await Shell.Current.DisplayAlert("Warning", "Check your Internet connection", "Ok");
    }

    /// <summary>
    /// Looks for the extracted content in two places, app data, phone number, course id, then
    /// fileId with ".zip" appended or fileId alone. Path.Exists accepts either a file or a
    /// directory. For fileId "42" it checks both ".../42.zip" and ".../42". A null fileId makes the
    /// second path the course folder itself.
    /// </summary>
    public static bool DoThisPathExist(string fileId, string courseId, string phoneNumber)
    {
        if (phoneNumber == null)
            return false;
        
        string dataPath = Path.Combine(FileSystem.Current.AppDataDirectory, "LorveRixExtracted", phoneNumber,
            courseId, fileId + ".zip");; 
        
        string dataPathAlt = Path.Combine(FileSystem.Current.AppDataDirectory, "LorveRixExtracted", phoneNumber,
            courseId, fileId??""); 
        
        return Path.Exists(dataPath)||Path.Exists(dataPathAlt);
    }
    
    public async Task<bool> LaunchPlayerWithVideo(string videoId, string fileId, string token, string courseId,
        string userName)
    {
        var timeToStart = DateTime.Now;
        // This check and the player kill sit outside the try, so an exception from them reaches
        // the caller instead of the error dialog.
        if (!await Connectivity.Current.IsInternetReachableQuickCascadingAsync(true))
        {
            await ShowNoInternetDialog();
            return false;
        }
             var runningProcesses = Process.GetProcessesByName(AppConstants.PLAYER_NAME);
             if (runningProcesses.Length > 0)
             {
                 ForceQuitVideoPlayer();
            }
        
        string applicationFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory ,"Player");
        try
        {
            string phoneNumber = await storage.getPhoneNumber();
            if (phoneNumber == null)
            {
                await Shell.Current.DisplayAlert("Warning", "User phone number is empty!", "OK");
                return false;
            }
            string dataPath = Path.Combine(FileSystem.Current.AppDataDirectory, "LorveRixExtracted", phoneNumber,
                courseId, fileId + ".zip");; 
            
            string dataPathAlt = Path.Combine(FileSystem.Current.AppDataDirectory, "LorveRixExtracted", phoneNumber,
                courseId, fileId??""); 

            string finalPath = "";

            // The ".zip"-named path is preferred only as a directory; the same name as a plain
            // file means the archive was never unpacked and is reported as corrupt below.
            if (Directory.Exists(dataPath))
            {
                finalPath = dataPath;
            }
            else if (Directory.Exists(dataPathAlt))
            {
                finalPath = dataPathAlt;
            }
            else if (File.Exists(dataPath))
            {
                await Shell.Current.DisplayAlert("Warning", "Video corrupt!", "OK");
                logger.LogError("Processed video extracted as zip!. this should not happen course -" + courseId +" file - "+ fileId );
                errorLogReporter.sendErrorEvents("Processed video extracted as zip!. this should not happen", courseId,
                    fileId);
                return false;
            }
            else
            {
                logger.LogError("Processed video does not exist");
                errorLogReporter.sendErrorEvents("Processed video does not exist", courseId, fileId);
                await Shell.Current.DisplayAlert("Warning", "Processed Video does not exist", "OK");
                return false;
            }

            string deviceId = "";
            
            // The stored flags pick the first id source known to work, motherboard serial, then
            // processor id, then a stored UUID, so the player receives the same kind of id on
            // every launch.
            if (await storage.doesMoterboardIdWork())
            {
                deviceId = uniqueIdHelper.GetMotherboardSerialNumber();
            }
            else if(await storage.doesProcessorIdWork())
            {
                deviceId = uniqueIdHelper.GetProcessorId();
            }
            else
            {
                deviceId = await uniqueIdHelper.getUUIDInLast(storage);
            }

            launcher = new ProcessLauncher();

            var startInfo = new ProcessStartInfo("Player/" + AppConstants.PLAYER_NAME + ".exe")
            {
                WorkingDirectory = applicationFolder
            };
            
            // Seven fields joined by "|#|#|" in the fixed order path, videoId, token, courseId,
            // userName, fileId, deviceId. The player must split them in this same order, and a
            // value containing the separator would shift the fields.
            var argument = ($"{finalPath}{"|#|#|"}{videoId}{"|#|#|"}{token}{"|#|#|"}{courseId}{"|#|#|"}{userName}{"|#|#|"}{fileId}{"|#|#|"}{deviceId}");
            
        // Each launch makes a new pipe server, which stops the earlier one of the same name, so
        // the player gets this launch's argument.
        pipeServer = new NamedPipeServer("VideoPlayerStream");
        // Started before the process so the pipe is already listening when the player connects to
        // read its argument.
        LauncherTask=Task.Run(() => pipeServer.StartServerAsync(argument));
            var player =Process.Start(startInfo);
            // The method's result is whether the player window became visible, not merely whether
            // the process started.
            bool status = await ProgramVisibilityDetector.DetectVisiblity(player);
            // Measured from the start of the method, so it includes the connectivity check, the
            // kill and the device-id lookup; for example, 45 seconds total triggers the warning
            // even if the player itself opened quickly.
            var totalStartTime= (DateTime.Now - timeToStart).TotalSeconds;
            if (totalStartTime> 40)
            {
                logger.LogWarning($"Player took more than 40 seconds to launch. Took: {totalStartTime} seconds");
                errorLogReporter.sendErrorEvents("Performance issue", "player", $"Player took {totalStartTime} seconds");
            }
            return status;
        }
        catch (Exception ex)
        {
            // The stack trace and the message are sent in the reporter's two detail fields,
            // falling back to a fixed text when no stack trace exists.
            errorLogReporter.sendErrorEvents("error on LaunchPlayerWithVideo:PlayerLauncher.cs", ex.StackTrace?.ToString()??"No stack trace generated", ex.Message);
            await Shell.Current.DisplayAlert("Warning", ex.Message, "Cancel");
            logger.LogWarning(ex, "error while launching player");
            return false;
        }
        
    }
}
