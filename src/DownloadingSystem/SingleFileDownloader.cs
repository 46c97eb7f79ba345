/*
 * Downloads one file into memory by trying each queued URL in turn. It resumes with an HTTP Range
 * request from the bytes already held, and once progress reaches exactly 100 percent it writes the
 * buffer to a PDF under the app data directory. QueueDownload resets the state and clears
 * courseId, so DownloadFile, which sets courseId and starts the loop, has to be called after it.
 * StartDownloadAsync calls DownloadFileAsync for each URL until isDownloaded is set or a pause
 * stops it, while PauseCurrentDownload, ResumeCurrentDownload and Cancel steer that loop through
 * _isPaused and the shared token source.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using FFImageLoading;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Storage;
using LantaVia.ApiService;
using LantaVia.Factory;
using LantaVia.Utils;
using System.Net.Http;
namespace LantaVia.DownloadingSystem;


/// <summary>
/// Downloads a file from a given URL in chunks with support for pausing/resuming.
/// </summary>
public class  SingleFileDownloader: ISingleFileDownloader, IFileDownloader
{
    private ServerLogger serverLogger;

    public required DatabaseFactory db;
     public required ILogger<SingleFileDownloader> logger;
    private readonly HttpClient _httpClient;
    /// <summary>
    /// Volatile because the background read loop polls this flag while PauseCurrentDownload and
    /// ResumeCurrentDownload set it from other threads.
    /// </summary>
    private volatile bool _isPaused;
    /// <summary>
    /// Count of bytes held in _buffer, used as the start offset of the Range header on the next
    /// request.
    /// </summary>
    private long _downloadedBytes;
    /// <summary>
    /// A value of -1 means the total size is unknown; it is set from the first response that
    /// reports a size and then kept until the next QueueDownload.
    /// </summary>
    private long _totalFileSize;
    /// <summary>
    /// Replaced by each StartDownloadAsync run; pause and cancel both signal it.
    /// </summary>
    private CancellationTokenSource? _cts;
   /// <summary>
   /// Holds the whole file until it is saved, then is disposed and set to null, so any chunks read
   /// afterwards are dropped.
   /// </summary>
   private volatile MemoryStream _buffer;
    private volatile string courseId = string.Empty;
    /// <summary>
    /// Used as the saved PDF's file name, and cleared after every save attempt.
    /// </summary>
    private volatile string DownloadingItemId = string.Empty;

    /// <summary>
    /// Set only after the file is written; StartDownloadAsync stops trying URLs once it is true.
    /// </summary>
    private volatile bool isDownloaded;
    

    


    /// <summary>
    /// Mirror URLs, tried in array order by StartDownloadAsync.
    /// </summary>
    private string[] urls = Array.Empty<string>();

    public SingleFileDownloader(DatabaseFactory db,ILogger<SingleFileDownloader> logger,ServerLogger _serverLogger)
    {
        this.serverLogger = _serverLogger;
        this.db = db;
        this.logger = logger;
        _httpClient = new HttpClient();
        _isPaused = false;
        _downloadedBytes = 0;
        _totalFileSize = -1;
        _cts = null;
        _buffer = null;
        courseId = string.Empty;
        DownloadingItemId = string.Empty;
        isDownloaded = false;

        // Empty handlers give each event a subscriber from the start.
        DownloadProgressChanged += delegate (object sender, DownloadProgressChangedEventsArgs args)
        {
        };

        DownloadCompletedChanged += delegate (object sender, DownloadCompletedChangedEventsArgs args)
        {

        };
        DownloadFailed += delegate (object sender, DownloadFailedEventArgs args)
        {
            
        };


    }

    public event ApiService.IFileDownloader.DownlaodProgressChangedEventHandler DownloadProgressChanged;
    public event ApiService.IFileDownloader.DownlaodProgressCompleteEventHandler DownloadCompletedChanged;
    public event ApiService.IFileDownloader.DownlaodFailedEventHandler DownloadFailed;

    public void Dispose()
    {
        _buffer?.Dispose();
    }

    /// <summary>
    /// Starts the loop without awaiting it, so callers learn the outcome only through the events.
    /// </summary>
    public void DownloadFile(string FileUrl,string courseId,string extenstion)
    {
        this.courseId = courseId;
        Console.WriteLine("Resuming download...");
       _= Task.Run(() => StartDownloadAsync());

    }

    public string GetCurrentDownloadingFileId()
    {
        return DownloadingItemId;
    }

    public Downloader.DownloadStatus GetCurrentDownloadStatus()
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// The flag is set before cancelling so the OperationCanceledException handler in
    /// StartDownloadAsync sees a pause and returns instead of rethrowing.
    /// </summary>
    public void PauseCurrentDownload()
    {
        if (_cts != null && !_isPaused)
        {
            _isPaused = true;
            _cts.Cancel(); // Signal to stop
        }
    }

    public Task<bool> QueueChunkedDownload(string courseId, string courseItemId, string downloadingItemId, int maxParallelDownloads)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Queues a download job. For simplicity, this example processes one job at a time.
    /// </summary>
    public void QueueDownload(string downloadingItemId, string[] fileUrls)
    {
        // Resets every progress field so the next run requests the file from byte 0 with no Range
        // header.
        isDownloaded = false;
        DownloadingItemId = downloadingItemId;
        _downloadedBytes = 0;
        _totalFileSize = -1;
        courseId = string.Empty;
        _isPaused = false;
        urls = fileUrls;
        try
        { 
        // Any previous buffer is replaced by a new empty one; an exception during the swap is only
        // written to the console.
        if (_buffer == null)
        {
            _buffer = new MemoryStream();
        }
        else
        {
            _buffer.Dispose();
            _buffer = null;
            _buffer = new MemoryStream();
            _totalFileSize = -1;
            _downloadedBytes = 0;
        }
        }
        catch (Exception e)
        {
           Console.WriteLine(e.Message);
        }

    }
    /// <summary>
    /// The buffer and _downloadedBytes are kept across a pause, so the restarted loop begins again
    /// at the first URL but asks for the bytes after those already held.
    /// </summary>
    public void ResumeCurrentDownload()
    {
        if (_isPaused)
        {
            Console.WriteLine("Resuming download...");
            _isPaused = false;
            _ = Task.Run(() => StartDownloadAsync());
        }


    }


    public async Task StartDownloadAsync()
    {

        // A new source is needed because a pause leaves the previous one cancelled.
        _cts = new CancellationTokenSource();
       
        foreach (var url in urls)
        {
            try
            {
                if (isDownloaded == false)
                {
                    await DownloadFileAsync(url, _cts.Token);
                    // A read that ended short or unsaved goes on to the next mirror.
                    if (isDownloaded || _isPaused)
                    {
                        Console.WriteLine("Download completed successfully.");
                        return; // Stop after successful download
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // Pause sets _isPaused before cancelling and Cancel clears it, which is how the
                // two are told apart here.
                if (_isPaused)
                {
                    Console.WriteLine("Download paused.");
                    return; // Stop downloading from this URL
                }
                else
                {
                    Console.WriteLine("Download cancelled.");
                    // A cancellation that is not a pause ends the whole run, and no further URLs
                    // are tried.
                    throw;
                }
            }
            catch (Exception ex)
            {
              
                // Any other failure is logged to the console, the server logger and the ILogger,
                // and then the next URL is tried with the same buffer, so it resumes from the
                // bytes already held.
                Console.WriteLine($"Error with {url}: {ex.Message}");
                await serverLogger.LogError($"Error downloading from {url}", ex.Message);
                logger.LogError(ex,$"Error downloading from {url}");
            }
        }

        // Reached when no URL ended in a save or a pause.
        Console.WriteLine("All URLs failed.");
        DownloadFailed?.Invoke(this, new DownloadFailedEventArgs());
    }

    private async Task DownloadFileAsync(string url, CancellationToken cancellationToken)
    {
        // When the counter is 0, it is recovered from the buffer length; for example, 40000
        // buffered bytes give Range bytes=40000-.
        if (_downloadedBytes == 0)
        {
            _downloadedBytes = _buffer != null && _buffer.Length > 0 ? _buffer.Length : 0;
        }
        var request = new HttpRequestMessage(HttpMethod.Get, url);

        if (_downloadedBytes > 0)
        {
            request.Headers.Range = new RangeHeaderValue(_downloadedBytes, null);
            Console.WriteLine($"Resuming from byte {_downloadedBytes}...");
        }

        using var response = await _httpClient.SendAsync(request,
            HttpCompletionOption.ResponseHeadersRead,
            cancellationToken);

        // A non-success status throws HttpRequestException, which StartDownloadAsync logs before
        // it moves on to the next URL.
        response.EnsureSuccessStatusCode();
        // A server that ignores the Range sends the whole file again: start the buffer over.
        if (_downloadedBytes > 0 && response.StatusCode != System.Net.HttpStatusCode.PartialContent)
        {
            _buffer?.SetLength(0);
            _downloadedBytes = 0;
        }


        // The Content-Range total is preferred. Otherwise the total is the Content-Length plus the
        // bytes already held, so 60000 remaining plus 40000 held gives 100000.
        if (_totalFileSize == -1)
        {
            if (response.Content.Headers.ContentRange?.Length != null)
            {
                _totalFileSize = response.Content.Headers.ContentRange.Length.Value;
                Console.WriteLine($"Total file size from Content-Range: {_totalFileSize} bytes");
            }
            else if (response.Content.Headers.ContentLength.HasValue)
            {
                _totalFileSize = response.Content.Headers.ContentLength.Value + _downloadedBytes;
                Console.WriteLine($"Total file size from Content-Length: {_totalFileSize} bytes");
            }
            else
            {
                // With no size, progress and saving cannot be computed, so this URL is abandoned
                // through StartDownloadAsync's general handler.
                throw new InvalidOperationException("Unable to determine the total file size from the response headers.");
            }
        }

        using var stream = await response.Content.ReadAsStreamAsync(cancellationToken);
        byte[] buffer = new byte[8192];
        int bytesRead;

        while ((bytesRead = await stream.ReadAsync(buffer.AsMemory(0, buffer.Length), cancellationToken)) > 0)
        {
             System.Threading.Thread.Sleep(1);
            // The chunk just read is discarded on a pause, so _downloadedBytes still matches the
            // buffer and the resumed request fetches that chunk again.
            if (_isPaused)
            {
                Console.WriteLine("Pausing download...");
                return;
               
            }

            if (_buffer == null)
                continue;

            await _buffer.WriteAsync(buffer.AsMemory(0, bytesRead), cancellationToken);

            _downloadedBytes += bytesRead;

            // Progress is reported only when a positive total is known.
            if (_totalFileSize > 0)
            {
                double progressPercentage = (double)_downloadedBytes / _totalFileSize * 100;
                DownloadProgressChanged?.Invoke(this, new DownloadProgressChangedEventsArgs(progressPercentage, _downloadedBytes));
                // Saving happens only when the held bytes equal the total exactly, as 100000 /
                // 100000 * 100 gives 100.0. A stream that ends short leaves isDownloaded false,
                // and the next URL is tried.
                if (progressPercentage == 100.0)
                    try
                    {

                        try
                        {
                            var database = await db.GetDatabaseInstance();
                            var userInfo = await database.GetUserInfoAsync();
                            // The user's mobile number, or "default", becomes a folder level,
                            // giving
                            // AppDataDirectory/LorveRix/StudyMaterial/<mobile>/<courseId>/<DownloadingItemId>.pdf.
                            var mobileNumber = userInfo?.personal_info?.mobile ?? "default";

                            // Build the directory path
                            string directoryPath = Path.Combine(FileSystem.Current.AppDataDirectory,
                                "LorveRix",
                                "StudyMaterial",
                                mobileNumber,
                                courseId);

                            // Create the directory if it doesn't exist
                            if (!Directory.Exists(directoryPath))
                            {
                                Directory.CreateDirectory(directoryPath);
                            }
                            var savePath = Path.Combine(directoryPath, $"{DownloadingItemId}.pdf");
                            // Write the buffer content to the file
                            if (_buffer != null)
                            {
                                // The whole buffer is copied into an array and written in one
                                // call; the buffer is then released and set to null.
                                File.WriteAllBytes(savePath, _buffer.ToArray());
                                _buffer.Dispose();
                                _buffer = null;
                            // Set after the write so StartDownloadAsync stops trying further URLs.
                            isDownloaded = true;
                            DownloadCompletedChanged?.Invoke(this, new DownloadCompletedChangedEventsArgs());
                            }
                        }
                        finally
                        {
                            // Cleared whether the save succeeded or threw, so
                            // GetCurrentDownloadingFileId then returns an empty string.
                            DownloadingItemId = string.Empty;
                            _buffer?.TryDispose();
                        }
                    }
                    catch (Exception e)
                    {
                        // Reported by StartDownloadAsync, which then tries the next mirror.
                        throw;
                    }
            }
        }

        // Reached when the response stream ends, whether or not the file was saved.
        Console.WriteLine("Finished downloading from this URL.");
 
}

    /// <summary>
    /// Does nothing before the first StartDownloadAsync run. Otherwise it clears _isPaused so the
    /// resulting cancellation is rethrown rather than treated as a pause.
    /// </summary>
    public void Cancel()
    {
        if (_cts != null)
        {
            DownloadingItemId = string.Empty;
            _isPaused = false;
            isDownloaded = false;
            _cts.Cancel();
        }
    }
}
