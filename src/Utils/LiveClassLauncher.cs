/*
 * Starts the LiveClasses executable for a class and user and hands the session details, joined
 * with AppConstants.DIVIDER, to a named pipe server called LiveClasses. LaunchLiveClass picks a
 * device id according to which id source the storage reports as working, then kills a running
 * instance and replaces any earlier pipe server. It then starts the process and waits for
 * DetectVisiblity. The pipe server is the state kept between launches, and the finalizer stops it.
 * Launch failures are reported to both loggers and returned as false.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using LantaVia.Constants;
using LantaVia.Storage;

namespace LantaVia.Utils;

public class LiveClassLauncher
{
    private ServerLogger _errorLogReporter;
    private readonly ILogger _logger;
    private ISmallDataStorage _storage;
    private UniqueIdHelper _uniqueIdHelper;
    private ProcessLauncher? _launcher;
    private NamedPipeServer? _pipeServer;
    private Task? _launcherTask;

    public LiveClassLauncher(ServerLogger errorLogReporter, ILogger logger, ISmallDataStorage storage, UniqueIdHelper uniqueIdHelper)
    {
        _errorLogReporter = errorLogReporter;
        _logger = logger;
        _storage = storage;
        _uniqueIdHelper = uniqueIdHelper;
        _launcher = null;
        _pipeServer = null;
        _launcherTask = null;
    }

    /// <summary>
    /// Completes synchronously; the Task only fits async call sites. The lookup matches the exact
    /// process name, not a substring.
    /// </summary>
    public static Task<bool> IsLiveClassRunning()
    {
        var allProcesses = Process.GetProcessesByName(AppConstants.LIVE_CLASS_NAME);
        
        return Task.FromResult(allProcesses.Length != 0);
    }

    /// <summary>
    /// Stops any pipe server still held when the object is collected, at a time the garbage
    /// collector chooses.
    /// </summary>
    ~LiveClassLauncher()
    {
        _pipeServer?.StopServer();
    }

    private void ForceQuitLiveClass()
    {
        try
        {
            var allProcesses = Process.GetProcesses();
            var filteredProcesses = allProcesses.Where(e => e.ProcessName.Contains(AppConstants.LIVE_CLASS_NAME)).ToArray();
            if (filteredProcesses.Length > 0)
            {
                Process process = filteredProcesses.First();
                process.Kill();
                _logger.LogDebug($"Killed process: {process.ProcessName} (ID: {process.Id})");
            }
            else
            {
                _logger.LogDebug("No Process found to kill");
            }
        }
        catch(Exception e)
        {
            _logger.LogDebug(e, "error killing the process");
        }
    }

    public async Task<bool> LaunchLiveClass(string liveClassId, string token, string orgId, string userId, string phoneNumber, string nameOfUser)
    {

        var allProcesses = Process.GetProcesses();
        var newFiltered = allProcesses.Where(e => e.ProcessName.Contains(AppConstants.LIVE_CLASS_NAME)).ToArray();
        // True when any process name contains LIVE_CLASS_NAME. The list is taken on entry, before
        // the device-id lookups.
        var isStarted = newFiltered.Any(e => e.ProcessName.Contains(AppConstants.LIVE_CLASS_NAME));
        string deviceId = "";
        // The order is motherboard serial, then processor id, then a UUID from storage. These
        // lookups run before the try block, so their exceptions reach the caller instead of
        // becoming false.
        if (await _storage.doesMoterboardIdWork())
        {
            deviceId = _uniqueIdHelper.GetMotherboardSerialNumber();
        }
        else if (await _storage.doesProcessorIdWork())
        {
            deviceId = _uniqueIdHelper.GetProcessorId();
        }
        else
        {
            deviceId = await _uniqueIdHelper.getUUIDInLast(_storage);
        }
        if (isStarted)
        {
            ForceQuitLiveClass();
        }

        // Clearing the field makes the null check below always create a fresh server that carries
        // this launch's arguments.
        if (_pipeServer != null)
        {
            _pipeServer.StopServer();
            _pipeServer = null;
        }

        string applicationFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LiveClasses");

        try
        {
            // Launch the executable
            _launcher = new ProcessLauncher();

            ProcessStartInfo startInfo = new ProcessStartInfo("LiveClasses/" + AppConstants.LIVE_CLASS_NAME + ".exe")
            {
                WorkingDirectory = applicationFolder, // Set the correct working directory
            };

            // Seven fields in a fixed order: class id, token, org id, user id, device id, phone
            // number, user name.
            var arguments = $"{liveClassId}{AppConstants.DIVIDER}{token}{AppConstants.DIVIDER}{orgId}"
            + $"{AppConstants.DIVIDER}{userId}{AppConstants.DIVIDER}{deviceId}{AppConstants.DIVIDER}{phoneNumber}{AppConstants.DIVIDER}{nameOfUser}";

            if (_pipeServer == null)
            {
                _pipeServer = new NamedPipeServer("LiveClasses");
                // The server runs on a thread-pool task that starts before the executable and is
                // kept in _launcherTask without being awaited.
                _launcherTask = Task.Run(() => _pipeServer.StartServerAsync(arguments));
            }

            // The measured time runs from just before Process.Start until DetectVisiblity
            // completes.
            var timeToStart = DateTime.Now;
            var liveClass = Process.Start(startInfo);

            var status = await ProgramVisibilityDetector.DetectVisiblity(liveClass);
            var totalStartTime = (DateTime.Now - timeToStart).TotalSeconds;
            
            // A launch over 40 seconds is logged locally and reported to the server as a
            // performance issue, and the method still returns true.
            if(totalStartTime > 40)
            {
                _logger.LogWarning($"LiveClasses took more than 10 seconds to launch. Took: {totalStartTime} seconds");
                await _errorLogReporter.LogError("Performance issue", "LiveClasses",  $"LiveClasses took {totalStartTime} seconds");
            }
            return true;

        }
        catch (Exception ex)
        {
            // Covers errors from starting the process, setting up the pipe or waiting for
            // visibility. The stack trace falls back to fixed text when it is missing.
            await _errorLogReporter.LogError("error on LaunchLiveClass:LiveClassLauncher.cs", ex.Message, ex?.StackTrace?.ToString() ?? "No stack trace generated");
            _logger.LogCritical(ex, "critical error while opening live class");
            return false;
        }
    }
}
