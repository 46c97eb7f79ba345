using Downloader;

namespace LantaVia.ApiService;

/// <summary>
/// Iterface for file downloader.
/// </summary>
public interface IFileDownloader
{
    public delegate void DownlaodProgressChangedEventHandler(object sender, DownloadProgressChangedEventsArgs e);

    public delegate void DownlaodProgressCompleteEventHandler(object sender, DownloadCompletedChangedEventsArgs e);

    public delegate void DownlaodFailedEventHandler(object sender, DownloadFailedEventArgs e);

    /// <summary>
    /// Default implementation does nothing, so implementers need not provide the multi-URL form.
    /// </summary>
    public void QueueDownload(string downloadingItemId, string[] fileUrls)
    {
    }

    /// <summary>
    /// Default no-op; GenericFileDownloader supplies its own version that prepares the download
    /// service.
    /// </summary>
    public void QueueDownload(string downloadingItemId)
    {
    }

    event DownlaodProgressChangedEventHandler DownloadProgressChanged;
    event DownlaodProgressCompleteEventHandler DownloadCompletedChanged;
    event DownlaodFailedEventHandler DownloadFailed;

    /// <summary>
    /// Downloads the file from url.
    /// </summary>
    /// <param name="FileUrl">The file URL.</param>
    public abstract void DownloadFile(string FileUrl, string courseId, string extenstion);

    /// <summary>
    /// Asynchronously queues a chunked download for a course item, allowing for parallel downloads of file chunks.
    /// </summary>
    /// <param name="courseId">The unique identifier of the course containing the item to download.</param>
    /// <param name="courseItemId">The unique identifier of the specific course item to download.</param>
    /// <param name="downloadingItemId">The identifier to track the download progress of this specific item.</param>
    /// <param name="maxParallelDownloads">The maximum number of chunks to download in parallel.</param>
    /// <returns>A task that completes with true if the download was successfully queued, false otherwise.</returns>
    public abstract Task<bool> QueueChunkedDownload(string courseId, string courseItemId, string downloadingItemId, int maxParallelDownloads);
    /// <summary>
    /// Pauses the current download.
    /// </summary>
    public abstract void PauseCurrentDownload();

    /// <summary>
    /// Resumes the current download.
    /// </summary>
    public abstract void ResumeCurrentDownload();

    /// <summary>
    /// Gets the current downloading file identifier.
    /// </summary>
    public abstract string GetCurrentDownloadingFileId();

    /// <summary>
    /// Gets the current status of the download operation.
    /// </summary>
    public abstract DownloadStatus GetCurrentDownloadStatus();

    /// <summary>
    /// Releases unmanaged and - optionally - managed resources.
    /// </summary>
    public abstract void Dispose();

    /// <summary>
    /// Cancels the current download.
    /// </summary>
    public abstract void Cancel();
}

/// <summary>
/// Carries no data; handlers learn only that the download failed.
/// </summary>
public class DownloadFailedEventArgs : EventArgs
{
}

public class DownloadCompletedChangedEventsArgs : EventArgs
{
}

/// <summary>
/// Percentage is on a 0 to 100 scale. Bytes is the received count during progress but the total
/// size in the final event.
/// </summary>
public class DownloadProgressChangedEventsArgs : EventArgs
{
    public DownloadProgressChangedEventsArgs(double Percentage, long bytes)
    {
        this.Percentage = Percentage;
        Bytes = bytes;
    }

    public double Percentage { get; }
    public long Bytes { get; }
}
