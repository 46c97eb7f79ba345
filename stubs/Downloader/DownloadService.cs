// Stand-in for the "Downloader" package (not served): the members the app calls, written from its
// callers. One HTTP stream per download, written to the file as it arrives; Pause holds the copy
// loop, Resume releases it, CancelAsync stops it and reports a cancelled completion.
using System.ComponentModel;

namespace Downloader;

/// <summary>The package's numbers are kept: XAML triggers compare "2" (Running) and "4" (Paused).</summary>
public enum DownloadStatus
{
    None = 0,
    Created = 1,
    Running = 2,
    Stopped = 3,
    Paused = 4,
    Completed = 5,
    Failed = 6,
}

public class DownloadConfiguration
{
    public int ChunkCount { get; set; } = 1;
    public int ParallelCount { get; set; } = 1;
    public bool ParallelDownload { get; set; }
    public bool ReserveStorageSpaceBeforeStartingDownload { get; set; }
    public bool CheckDiskSizeBeforeDownload { get; set; }
}

public class DownloadStartedEventArgs : EventArgs
{
    public DownloadStartedEventArgs(string fileName, long totalBytesToReceive)
    {
        FileName = fileName;
        TotalBytesToReceive = totalBytesToReceive;
    }

    public string FileName { get; }
    public long TotalBytesToReceive { get; }
}

public class DownloadProgressChangedEventArgs : EventArgs
{
    public DownloadProgressChangedEventArgs(long receivedBytesSize, long totalBytesToReceive)
    {
        ReceivedBytesSize = receivedBytesSize;
        TotalBytesToReceive = totalBytesToReceive;
    }

    public long ReceivedBytesSize { get; }
    public long TotalBytesToReceive { get; }
    public double ProgressPercentage => TotalBytesToReceive > 0 ? 100.0 * ReceivedBytesSize / TotalBytesToReceive : 0;
}

public class DownloadService : IDisposable
{
    /// <summary>
    /// This stub keeps the options but never reads them: it always uses one stream, whatever
    /// ChunkCount, ParallelCount or ParallelDownload say, while the package splits a download into
    /// chunks and can fetch them in parallel.
    /// </summary>
    private readonly DownloadConfiguration options;
    private readonly HttpClient client = new();
    private CancellationTokenSource cancellation = new();
    private TaskCompletionSource resumed = CompletedSource();

    public DownloadService(DownloadConfiguration options)
    {
        this.options = options;
    }

    public DownloadStatus Status { get; private set; } = DownloadStatus.None;

    public event EventHandler<DownloadStartedEventArgs>? DownloadStarted;
    public event EventHandler<DownloadProgressChangedEventArgs>? ChunkDownloadProgressChanged;
    public event EventHandler<AsyncCompletedEventArgs>? DownloadFileCompleted;

    public async Task DownloadFileTaskAsync(string address, string fileName)
    {
        cancellation = new CancellationTokenSource();
        Status = DownloadStatus.Created;
        try
        {
            using var response = await client.GetAsync(address, HttpCompletionOption.ResponseHeadersRead, cancellation.Token);
            response.EnsureSuccessStatusCode();
            var total = response.Content.Headers.ContentLength ?? -1;
            Status = DownloadStatus.Running;
            DownloadStarted?.Invoke(this, new DownloadStartedEventArgs(fileName, total));
            await using var source = await response.Content.ReadAsStreamAsync(cancellation.Token);
            await using var target = File.Create(fileName);
            var buffer = new byte[64 * 1024];
            long received = 0;
            int read;
            while ((read = await source.ReadAsync(buffer, cancellation.Token)) > 0)
            {
                await resumed.Task.WaitAsync(cancellation.Token);
                await target.WriteAsync(buffer.AsMemory(0, read), cancellation.Token);
                received += read;
                var args = new DownloadProgressChangedEventArgs(received, total > 0 ? total : received);
                // With one stream, this stub reports the whole file's progress on this event; the
                // package raises it separately for each chunk.
                ChunkDownloadProgressChanged?.Invoke(this, args);
            }
            Status = DownloadStatus.Completed;
            DownloadFileCompleted?.Invoke(this, new AsyncCompletedEventArgs(null, false, null));
        }
        catch (OperationCanceledException)
        {
            Status = DownloadStatus.Stopped;
            DownloadFileCompleted?.Invoke(this, new AsyncCompletedEventArgs(null, true, null));
        }
        catch (Exception e)
        {
            Status = DownloadStatus.Failed;
            DownloadFileCompleted?.Invoke(this, new AsyncCompletedEventArgs(e, false, null));
        }
    }

    public void Pause()
    {
        if (Status != DownloadStatus.Running) return;
        resumed = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        Status = DownloadStatus.Paused;
    }

    public void Resume()
    {
        if (Status != DownloadStatus.Paused) return;
        Status = DownloadStatus.Running;
        resumed.TrySetResult();
    }

    public void CancelAsync() => cancellation.Cancel();

    public void Dispose()
    {
        cancellation.Cancel();
        client.Dispose();
    }

    private static TaskCompletionSource CompletedSource()
    {
        var source = new TaskCompletionSource();
        source.SetResult();
        return source;
    }
}
