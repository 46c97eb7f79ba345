/*
 * Downloads one file at a time into app storage through the Downloader library's DownloadService,
 * and mirrors its state into observable properties and the interface's events. QueueDownload must
 * run first: it records the item id and builds a fresh service wired to the three handlers, and
 * DownloadFile, pause, resume and cancel all act on that service. DownloadFile picks a folder from
 * the user's mobile number, the course id and the extension, then saves the file as the item id
 * plus that extension. The handlers limit progress reports to about once a second, and on
 * completion clear the item id and set Completed or Failed.
 */
using System.ComponentModel;
using CommunityToolkit.Mvvm.ComponentModel;
using Downloader;
using Microsoft.Extensions.Logging;
using LantaVia.Factory;
using LantaVia.Storage;
using LantaVia.Utils;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using ILoggerFactory = Microsoft.Extensions.Logging.ILoggerFactory;


namespace LantaVia.ApiService;

/// <summary>
/// Downloading file from server
/// </summary>

public partial class GenericFileDownloader : ObservableObject, ISingleFileDownloader
{
    /// <summary>
    /// The MVVM toolkit generates a CurrentDownloadStatus property from this field, and the code
    /// assigns through that property so PropertyChanged is raised; the same holds for the other
    /// fields marked this way.
    /// </summary>
    [ObservableProperty] public DownloadStatus currentDownloadStatus;

    [ObservableProperty] public double downloadPercentage;

    [ObservableProperty]
    public string downloadingItemId;

    private DatabaseFactory fio;
    private ILogger<GenericFileDownloader> fip;

    /// <summary>
    /// Total size last recorded by the progress handler; the completion handler sends it as the
    /// byte count of the final 100 percent event.
    /// </summary>
    [ObservableProperty] private long totalByteSize;
    /// <summary>
    /// Shared by every instance: each download runs as a single chunk with no parallel parts, and
    /// free disk space is checked and the file's space reserved before it starts.
    /// </summary>
    internal static DownloadConfiguration DownloadOpt = new DownloadConfiguration
    {
        ChunkCount = 1,
        ParallelCount = 1,
        ParallelDownload = false,
        ReserveStorageSpaceBeforeStartingDownload = true,
        CheckDiskSizeBeforeDownload = true
    };
    private DownloadService downloader;

    /// <summary>
    /// Starting at MinValue lets the first progress event always pass the one-second limit; the
    /// value is not reset between downloads.
    /// </summary>
    private DateTime lastUpdateTime = DateTime.MinValue;
    private readonly TimeSpan UpdateInterval = TimeSpan.FromMilliseconds(1000);



    public GenericFileDownloader(ISmallDataStorage storage, DatabaseFactory db,
        ILogger<GenericFileDownloader> logger)
    {
        fio = db;

        fip = logger;
        CurrentDownloadStatus = DownloadStatus.None;
        DownloadPercentage = 0;
        DownloadingItemId = "";
        TotalByteSize = 0;

        // Empty handlers keep the events non-null before any listener subscribes.
        DownloadProgressChanged += (a, b) => { };
        DownloadCompletedChanged += (a, b) => { };
        DownloadFailed += (a, b) => { };
    }


    public event IFileDownloader.DownlaodProgressChangedEventHandler DownloadProgressChanged;
    public event IFileDownloader.DownlaodProgressCompleteEventHandler DownloadCompletedChanged;
    public event IFileDownloader.DownlaodFailedEventHandler DownloadFailed;


    /// <summary>
    /// Each call replaces the service with a new one built from the shared options and subscribes
    /// the handlers; DownloadFile uses this service and this id, so this must run before it.
    /// </summary>
    public void QueueDownload(string downloadingItemId)
    {
        DownloadingItemId = downloadingItemId;
        downloader = new DownloadService(DownloadOpt);
        downloader.DownloadStarted += OnDownloadStarted;
        downloader.ChunkDownloadProgressChanged += OnDownloadProgressChanged;
        downloader.DownloadFileCompleted += OnDownloadFileCompleted;
    }

    private void OnDownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
    {
        DownloadingItemId = "";
        // A cancelled download also ends as Completed, but without the final 100 percent progress
        // event, so listeners can tell the two apart only by that missing event. An error fails.
        if (e.Cancelled)
        {
            CurrentDownloadStatus = DownloadStatus.Completed;
        }
        else if (e.Error != null)
        {
            CurrentDownloadStatus = DownloadStatus.Failed;
            DownloadFailed?.Invoke(this, new DownloadFailedEventArgs());
        }
        else
        {
            CurrentDownloadStatus = DownloadStatus.Completed;
            // Reports the recorded total size rather than a received count, marking a finished
            // download.
            DownloadProgressChanged?.Invoke(this, new DownloadProgressChangedEventsArgs(100,TotalByteSize));
        }
    }

    private void OnDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
    {
        var now = DateTime.Now;
        // Forwards at most one event per second, plus every 100 percent event: with events 300,
        // 700 and 1100 ms after the last forwarded one, only the one at 1100 ms goes through.
        if (now - lastUpdateTime >= UpdateInterval || e.ProgressPercentage == 100)
        {
            lastUpdateTime = now;
            TotalByteSize = e.TotalBytesToReceive;
            CurrentDownloadStatus = DownloadStatus.Running;
            DownloadPercentage = e.ProgressPercentage;
            // Listeners get the received byte count here, while TotalByteSize keeps the expected
            // total.
            DownloadProgressChanged?.Invoke(this, new DownloadProgressChangedEventsArgs(e.ProgressPercentage,
                e.ReceivedBytesSize));
        }
    }


    private void OnDownloadStarted(object sender, DownloadStartedEventArgs e)
    {
        CurrentDownloadStatus = DownloadStatus.Running;
    }


    /// <summary>
    /// Uses the signed-in user's mobile number, or "default" when there is none, to keep each
    /// user's files in separate folders.
    /// </summary>
    public async void DownloadFile(string FileUrl, string courseId, string extenstion)
    {
        var dbInstance = await fio.GetDatabaseInstance();
        var info = await dbInstance.GetUserInfoAsync();
        var mobile = info?.personal_info?.mobile ?? "default";

        string dataPath = null;
        // Matching uses Contains and tests .zip first, so an extension containing both goes to the
        // course folder; one containing neither leaves dataPath null, and CreateDirectory then
        // throws ArgumentNullException.
        if (extenstion.Contains(".zip"))
        {
            dataPath = Path.Combine(FileSystem.Current.AppDataDirectory, "LorveRix", mobile, courseId);
        }
        else if (extenstion.Contains(".pdf"))
        {
            dataPath = Path.Combine(FileSystem.Current.AppDataDirectory, "LorveRix", "StudyMaterial", mobile, courseId);
        }

        if (!Directory.Exists(dataPath)) Directory.CreateDirectory(dataPath);
        // The name is the id from QueueDownload plus the extension, so item 42 with .pdf is saved
        // as 42.pdf under StudyMaterial, the mobile number and the course id.
        var path = Path.Combine(dataPath, DownloadingItemId + extenstion);
        var url = $"{FileUrl}";
        await downloader.DownloadFileTaskAsync(url, path);
    }

    public void PauseCurrentDownload()
    {
        try
        {
            // Only a running download is paused; any other state leaves everything unchanged.
            // Errors go to the console and the log as warnings instead of being thrown.
            if (downloader != null)
                if (downloader.Status == DownloadStatus.Running)
                {
                    downloader.Pause();
                    CurrentDownloadStatus = DownloadStatus.Paused;
                }
        }
        catch (Exception e)
        {
            var v = e.Message;
            Console.Write(v);
            fip.LogWarning(e, "error in pausing download");
        }
    }


    public void ResumeCurrentDownload()
    {
        try
        {
            // Only a paused download resumes, and the status becomes Running at once rather than
            // on the next progress event.
            if (downloader != null)
                if (downloader.Status == DownloadStatus.Paused)
                {
                    downloader.Resume();
                    CurrentDownloadStatus = DownloadStatus.Running;
                }
        }
        catch (Exception e)
        {
            var v = e.Message;
            Console.Write(v);
            fip.LogWarning(e, "error in resuming download");
        }
    }


    public string GetCurrentDownloadingFileId()
    {
        // Empty before the first QueueDownload and after any completion, cancellation or failure.
        return DownloadingItemId;
    }

    public void Dispose()
    {
        try
        {
            downloader?.Dispose();
        }
        catch (Exception e)
        {
            var v = e.Message;
            Console.Write(v);
        }
    }

    public void Cancel()
    {
        try
        {
            // Does nothing when no download has been queued; errors are logged instead of thrown.
            downloader?.CancelAsync();
        }
        catch (Exception e)
        {
            var v = e.Message;
            Console.Write(v);
            fip.LogWarning(e, "error in canceling download");
        }
    }

    public DownloadStatus GetCurrentDownloadStatus()
    {
        return CurrentDownloadStatus;
    }

    /// <summary>
    /// Completes with false at once without starting anything.
    /// </summary>
    public Task<bool> QueueChunkedDownload(string courseId,string courseItemId,  string downloadingItemId, int maxParallelDownloads)
    {
        return Task.FromResult(false);
    }
}
