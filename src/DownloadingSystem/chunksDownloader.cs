/*
 * Downloads one chunked item as a set of files. QueueChunkedDownload must run first: it resets all
 * per-run state, creates the destination folder, gets metadata from the decryptor, and enqueues
 * one request per chunk, each carrying every mirror URL. StartDownloads, called directly or in the
 * background through DownloadFile, then runs worker tasks that drain the shared queue. Each worker
 * tries the mirrors in order, checks the SHA-256 hash in memory before writing to disk, and
 * re-enqueues chunks that failed on every mirror until a retry limit is reached. Pause, resume and
 * cancel act through a shared flag and token, and progress is the number of files in the folder
 * divided by the number of chunks.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using LantaVia.ApiService;
using LantaVia.Utils;
using LantaVia.ApiService.NetworkModels;
using System.Linq;
using LantaVia.Extenstions;
using System.Collections.Concurrent;
using System.Collections.Generic;
using LantaVia.Storage;
using LantaVia.Storage.Db;
using LantaVia.DownloadingSytem;
using LantaVia.Factory;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;
using System.Text;

namespace LantaVia.DownloadingSystem;

public partial class ChunksDownloader : ObservableObject, IMultiFileDownloader
{
    public required DatabaseFactory _db;
    private readonly HttpClient _httpClient;
    public required ILogger<ChunksDownloader> _logger;
    /// <summary>
    /// Shared by all workers; a chunk that failed on every mirror goes back to the end of this
    /// queue for another round.
    /// </summary>
    private readonly ConcurrentQueue<DownloadRequest> _downloadQueue
                  = new();
    public required ChunkBasedMetadataDecryptor _chunkDecryptor;

    /// <summary>
    /// Replaced with a new source on each QueueChunkedDownload, so a Cancel only affects the run
    /// that was active when it was called.
    /// </summary>
    private CancellationTokenSource _cancellationTokenSource = new();
    private int _totalDownloads;
    private int _completedDownloads = 0;
    private int _failedDownloads = 0;
    /// <summary>
    /// Denominator of the progress percentage, set only after all chunks are enqueued.
    /// </summary>
    private int _totalChunksCount = 0;
    /// <summary>
    /// Shared budget of rounds in which every mirror failed. It starts at 3, drops by one for each
    /// such round and rises by one after a later success while below 3. When it reaches 0, a worker
    /// raises DownloadFailed and stops.
    /// </summary>
    private int _consecutiveFailingLimit = 3;
    private bool _isPaused = false;
    private readonly ServerLogger _serverLogger;
    [ObservableProperty] public string downloadingItemId = "";
    /// <summary>
    /// Names of chunks that ran out of retries. Workers add to it under a lock, and StartDownloads
    /// reads it only after every worker has finished.
    /// </summary>
    List<string> permanentlyFailed = [];

    /// <summary>
    /// Each event starts with an empty handler, so raising it never finds it null, even with no
    /// subscribers.
    /// </summary>
    public event IFileDownloader.DownlaodProgressChangedEventHandler DownloadProgressChanged = (a, b) => { };
    public event IFileDownloader.DownlaodProgressCompleteEventHandler DownloadCompletedChanged = (a, b) => { };
    public event IFileDownloader.DownlaodFailedEventHandler DownloadFailed = (a, b) => { };

    public required IUserInfoContainer _userInfoContainer;

    public ChunksDownloader(
        LantaVia.Storage.ISmallDataStorage storage,
        DatabaseFactory db,
        ILogger<ChunksDownloader> logger,
        ChunkBasedMetadataDecryptor chunkDecryptor,
        ServerLogger serverLogger,
        IUserInfoContainer userInfoContainer)
    {
        // One client with a 15-second timeout serves every worker and every chunk of the run.
        _httpClient = new HttpClient
        {
            Timeout = TimeSpan.FromSeconds(15)
        };
        _chunkDecryptor = chunkDecryptor;
        _db = db;
        _logger = logger;
        _serverLogger = serverLogger;
        _userInfoContainer = userInfoContainer;
    }

    /// <summary>
    /// Formats each hash byte as two lowercase hex digits (byte 0x0A becomes "0a") and compares
    /// without regard to case, so an upper-case server hash still matches.
    /// </summary>
    public static bool VerifySha256Hash(byte[] data, string serverHash)
    {
        var hashArray = System.Security.Cryptography.SHA256.HashData(data);
        var sb = new StringBuilder();
        foreach (var b in hashArray)
        {
            sb.Append(b.ToString("x2"));
        }
        string fileHash = sb.ToString();

        // returns true if match, false otherwise
        return string.Equals(fileHash, serverHash, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Bytes written to disk so far in this run, sent with each progress event; reset by
    /// QueueChunkedDownload and Dispose.
    /// </summary>
    private long totalDownloadedBytes = 0;
    /// <summary>
    /// Starts maxParallelThreads workers over the queue that QueueChunkedDownload already filled,
    /// waits for all of them, then reports permanent failures once to the local log, to the server
    /// log and through DownloadFailed.
    /// </summary>
    public async Task StartDownloads()
    {
        _logger.LogInformation($"Starting {_totalDownloads} downloads sequentially.");

        var downloadTasks = new List<Task>();

        for (int i = 0; i < maxParallelThreads; i++)
        {
            // Every worker gets maxRetries 2, so a chunk gets at most three full rounds over the
            // mirrors: RetryCount 1 and 2 re-enqueue it, and 3 marks it permanently failed.
            downloadTasks.Add(Task.Run(() => ProcessDownloads(2)));
        }

        // Wait for all tasks to finish
        await Task.WhenAll(downloadTasks);

        _logger.LogInformation("All downloads attempted.");

        if (permanentlyFailed.Count > 0)
        {
            _logger.LogError("Permanently failed downloads: " + string.Join(", ", permanentlyFailed));
            await _serverLogger.LogError("Permanently failed downloads: " + string.Join(", ", permanentlyFailed), "");
            DownloadFailed?.Invoke(this, new DownloadFailedEventArgs());
        }
    }

    /// <summary>
    /// When not -1, every attempt uses this mirror index instead of the loop index; a failure and
    /// each new run set it back to -1.
    /// </summary>
    private int workingUrlIndex = -1;
    /// <summary>
    /// Mirror indexes that have failed at least once in this run, shared across workers and chunks,
    /// and cleared by QueueChunkedDownload.
    /// </summary>
    private ConcurrentDictionary<int, bool> failedUrls = new();

    /// <summary>
    /// A worker stops as soon as TryDequeue finds the queue empty, so a chunk re-enqueued later is
    /// handled only by a worker that is still looping.
    /// </summary>
    private async Task ProcessDownloads(int maxRetries)
    {
        while (_downloadQueue.TryDequeue(out var request))
        {
            // Cancellation is checked once for each dequeued request, before any pause wait or
            // HTTP call.
            if (_cancellationTokenSource.Token.IsCancellationRequested)
            {
                _logger.LogWarning("Download process cancelled.");
                break;
            }

            try
            {
                // Pausing polls every 500 ms. Passing the token lets Cancel end the wait, and
                // Cancel also clears the flag.
                while (_isPaused)
                {
                    await Task.Delay(500, _cancellationTokenSource.Token);
                }
            }
            catch (OperationCanceledException)
            {
                _logger.LogWarning("Download process cancelled during pause.");
                break;
            }

            if (request != null)
            {
                // Files are written only after their hash matches, so a chunk already on disk is
                // treated as done and skipped without going through the mirror loop.
                if (!File.Exists(request.DestinationPath))
                {
                    for (int urlIndex = 0; urlIndex < request.Url.Length; urlIndex++)
                    {
                        try
                        {
                            int activeIndex;

                            // Example with three mirrors and failedUrls holding {0}: index 0 is
                            // skipped and index 1 is tried; if 1 fails it is added, and index 2 is
                            // tried because it is the last.
                            if (workingUrlIndex != -1)
                            {
                                activeIndex = workingUrlIndex;
                            }
                            else if (!failedUrls.ContainsKey(urlIndex) || urlIndex == request.Url.Length - 1)
                            {
                                activeIndex = urlIndex;
                            }
                            else
                            {
                                // failedUrls is shared by all workers and chunks. A mirror that
                                // failed once is skipped for every later chunk, except the last,
                                // which is always tried so each round ends in a success or a retry.
                                continue; // Skip to the next urlIndex
                            }

                            await DownloadFileAsync(request.Url[activeIndex], request.DestinationPath, request.Hds, request);

                            Interlocked.Increment(ref _completedDownloads);

                            // A success after a round in which every mirror failed raises the
                            // shared limit by one, up to 3, and logs which mirror index recovered.
                            if (_consecutiveFailingLimit < 3)
                            {
                                _consecutiveFailingLimit++;
                                _logger.LogError($"Consecutive index failure {urlIndex} {request.FileName.Split(@"/").Last()}");
                                await _serverLogger.LogNormalMessage($"Consecutive index failure {urlIndex} {request.FileName}");
                            }

                            _logger.LogInformation($"Downloaded {request.FileName.Split(@"/").Last()} successfully: {activeIndex}");
                            break; // Success, exit URL loop
                        }
                        catch (OperationCanceledException ex) when (_cancellationTokenSource.IsCancellationRequested)
                        {
                            Interlocked.Increment(ref _failedDownloads);
                            _logger.LogError("Download cancelled " + ex.Message);
                            await _serverLogger.LogNormalMessage("Download cancelled " + ex.Message);
                        }
                        catch (Exception ex)
                        {
                            // Marks the mirror as bad for every later chunk in this run, not just
                            // for this one.
                            failedUrls.TryAdd(urlIndex, true);

                            _logger.LogError(ex, $"Download failed for {request.FileName.Split(@"/").Last()} : {urlIndex}: {ex.Message}");
                            await _serverLogger.LogError($"Download failed for {urlIndex}: {ex.Message} {request.FileName}", ex.ToString());
                            workingUrlIndex = -1; // Reset for next file

                            // A round counts as failed only when the last mirror fails; earlier
                            // failures just move on to the next index.
                            if (urlIndex == request.Url.Length - 1)
                            {
                                _consecutiveFailingLimit--;
                                request.RetryCount++;
                                _logger.LogError($"Download failed ({request.FileName.Split(@"/").Last()}), retry {request.RetryCount}: {ex.Message}");
                                await _serverLogger.LogError($"Download failed ({request.FileName}), retry {request.RetryCount}: {ex.Message}", ex.ToString());

                                if (request.RetryCount <= maxRetries)
                                {
                                    _downloadQueue.Enqueue(request);
                                    _logger.LogError($"Re-enqueued {request.FileName} for retry #{request.RetryCount}");
                                    await _serverLogger.LogNormalMessage($"Re-enqueued {request.FileName} for retry #{request.RetryCount}");
                                }
                                else
                                {
                                    Interlocked.Increment(ref _failedDownloads);
                                    _logger.LogError("Max retries exceeded for " + request.FileName.Split(@"/").Last() + ". Marking as failed.");
                                    await _serverLogger.LogNormalMessage("Max retries exceeded for " + request.FileName + ".");
                                    // The lock is needed because several workers can add to this
                                    // list at the same time.
                                    lock (permanentlyFailed) permanentlyFailed.Add(request.FileName); // Record permanently failed file
                                }

                                break; // Max retries reached, stop trying
                            }
                        }
                        finally
                        {
                            // Runs after every mirror attempt, whether it succeeded or failed, so
                            // the UI is updated even when no new file appears.
                            ReportProgress(request.DestinationFolder, _totalDownloads);
                        }
                    }
                }
            }

            // Checked after each request. Three rounds with every mirror failing and no recovery
            // take the limit from 3 to 0, and this worker then raises DownloadFailed and exits;
            // other workers see it on their next request.
            if (_consecutiveFailingLimit <= 0)
            {
                DownloadFailed?.Invoke(this, new DownloadFailedEventArgs());
                break;
            }
        }
    }

    /// <summary>
    /// Sends a GET with the hds header, and a non-success status throws. The whole body is read
    /// into memory and checked against DataPair.hash, and only then is the file created. Any
    /// exception goes back to ProcessDownloads, which marks the mirror and decides whether to
    /// retry.
    /// </summary>
    private async Task DownloadFileAsync(string fileUrl, string path, string hds, DownloadRequest downloadRequest)
    {
        using var request = new HttpRequestMessage(HttpMethod.Get, fileUrl);
        request.Headers.Add("hds", hds);

        using var response = await _httpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, _cancellationTokenSource.Token);
        response.EnsureSuccessStatusCode();

        using var contentStream = await response.Content.ReadAsStreamAsync(_cancellationTokenSource.Token);

        // Write to memory first to compute the hash
        using var memoryStream = new MemoryStream();
        // The whole chunk is held in memory, so its size is limited by available memory rather
        // than disk.
        await contentStream.CopyToAsync(memoryStream, 81920, _cancellationTokenSource.Token);

        // The task is awaited, so a hash mismatch or write error raised inside it reaches the
        // caller.
        await Task.Run(async () =>
        {
            try
            {
                // Reset position to 0 so the hasher reads the file from the beginning
                memoryStream.Seek(0, SeekOrigin.Begin);

                // Calculate hash using the MemoryStream as the source
                bool verified = await HashHelper.ValidateSha256Async(
                    memoryStream,
                    downloadRequest.DataPair.hash,
                    _cancellationTokenSource.Token);

                if (!verified)
                {
                    _logger.LogError($"Hash mismatch for {downloadRequest.FileName.Split(@"/").Last()}.");
                    await _serverLogger.LogError($"Hash mismatch for {downloadRequest.FileName}.", "");
                    throw new InvalidOperationException("Hash mismatch. File corrupted or tampered.");
                }

                // Reset position to 0 again for the actual file write
                memoryStream.Seek(0, SeekOrigin.Begin);
                // FileMode.Create truncates any file already at this path, and FileShare.None
                // keeps other handles off it while it is written.
                using var fileStream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None);

                // Write file to disk
                await memoryStream.CopyToAsync(fileStream, 81920, _cancellationTokenSource.Token);
                await fileStream.FlushAsync(_cancellationTokenSource.Token);

                // Update total downloaded bytes
                totalDownloadedBytes += fileStream.Length;
                await MainThread.InvokeOnMainThreadAsync(() =>
                {
                    // Ensure DownloadProgressChanged is called after the download chunk, so the UI is up-to-date
                    ReportProgress(downloadRequest.DestinationFolder, _totalDownloads); // Report after each chunk
                });
            }
            catch (Exception ex)
            {
                // Logs and rethrows, so the caller's mirror and retry logic still sees the
                // failure.
                _logger.LogError(ex, "Error validating file " + downloadRequest.FileName.Split(@"/").Last() + ": " + ex.Message);
                await _serverLogger.LogError("Error validating file " + downloadRequest.FileName + ": " + ex.Message,
                    ex.ToString());
                throw;
            }
        });
    }

    /// <summary>
    /// Progress is the count of files in the folder over _totalChunksCount, times 100; for example
    /// 5 files out of 20 chunks gives 25.0. Files left from an earlier run count too. With zero
    /// chunks, the division of doubles gives NaN or infinity instead of throwing.
    /// </summary>
    private void ReportProgress(string tempDestinationFolder, int totalCount)
    {
        string[] allFilePaths = Directory.GetFiles(tempDestinationFolder);
        double totalProgress = (double)allFilePaths.Length / (double)_totalChunksCount * 100.0;

        DownloadProgressChanged?.Invoke(this, new DownloadProgressChangedEventsArgs(totalProgress, totalDownloadedBytes));
    }

    /// <summary>
    /// Returns at once and runs StartDownloads in the background on whatever QueueChunkedDownload
    /// enqueued; exceptions go to the logger.
    /// </summary>
    public void DownloadFile(string FileUrl, string courseId, string extenstion)
    {
        Task.Run(async () =>
        {
            await StartDownloads();
        }).FireAndForgetSafeAsync(ex => _logger.LogError(ex, "download failed or cancelled"));
    }

    /// <summary>
    /// Only records the item id, which GetCurrentDownloadingFileId returns; it does not enqueue
    /// anything.
    /// </summary>
    public void QueueDownload(string downloadingItemId)
    {
        DownloadingItemId = downloadingItemId;
    }
    /// <summary>
    /// Number of worker tasks that StartDownloads creates.
    /// </summary>
    private int maxParallelThreads = 2; // Or from config

    /// <summary>
    /// Resets all run state, builds the folder path from the user's phone, course and item, then
    /// turns each metadata entry into a queued request. It returns false if the metadata is null or
    /// any step throws.
    /// </summary>
    public async Task<bool> QueueChunkedDownload(string courseId, string courseItemId, string downloadingItemId, int maxParallelDownloads)
    {
        _totalDownloads = 0;
        _completedDownloads = 0;
        _failedDownloads = 0;
        _totalChunksCount = 0;
        totalDownloadedBytes = 0;
        _downloadQueue.Clear();
        permanentlyFailed.Clear();
        failedUrls.Clear();
        _consecutiveFailingLimit = 3;
        workingUrlIndex = -1;
        // A new source is needed because the previous one may already be cancelled, and a
        // cancelled source cannot be reset.
        _cancellationTokenSource = new CancellationTokenSource(); // Reset token

        IDataAccessLayer dbInstance = await _db.GetDatabaseInstance();
        UserInfo info = _userInfoContainer.getUserInfo();
        string? biasedUrl = null;
        MirrorTestInfo mirrorBestInformation = _userInfoContainer.getMirrorTestInfo();
        if (mirrorBestInformation is not null)
        {
            // A biased URL is used only when BestUrl is longer than 10 characters and burl_config
            // exists; its test path is removed from BestUrl.
            if (mirrorBestInformation?.BestUrl is not null && mirrorBestInformation.BestUrl.Length > 10)
            {
                if (info?.personal_info?.burl_config is not null)
                {
                    biasedUrl = mirrorBestInformation.BestUrl.Replace(info.personal_info.burl_config.test_path, "");
                }
            }
        }

        // Files are kept separately per user, falling back to "default" when there is no phone
        // number, then per course and per item.
        string userPhone = info?.personal_info?.mobile ?? "default";
        string dataPath = Path.Combine(FileSystem.Current.AppDataDirectory, PlatformStorage.BASE_EXTRACTED_PATH, userPhone, courseId);

        if (!Directory.Exists(dataPath)) Directory.CreateDirectory(dataPath);

        string destinationFolder = System.IO.Path.Combine(dataPath, courseItemId ?? "");
        if (!Directory.Exists(destinationFolder)) Directory.CreateDirectory(destinationFolder);

        try
        {
            DownloadingItemId = downloadingItemId;
            _logger.LogError($"before - {courseId} - {courseItemId} - {downloadingItemId}");
            // An empty string is passed when no biased URL was found.
            DownloadMetadata? data = await _chunkDecryptor.GenerateMetadata(courseId, courseItemId, downloadingItemId, biasedUrl ?? "");

            if (data != null)
            {
                // metadata and dataHashPair are read with the same index, so the hash for chunk i
                // must be at position i.
                for (int i = 0; i < data.metadata.Length; i++)
                {
                    // The local file name is the last path segment of the entry, so two entries
                    // ending in the same segment map to the same file.
                    string newPath = System.IO.Path.Combine(destinationFolder, data.metadata[i].Split(@"/", StringSplitOptions.RemoveEmptyEntries).Last());
                    // The order of data.burl becomes the order in which mirrors are tried for this
                    // chunk.
                    string[] urls = data.burl.Select(url => "https://" + url + data.metadata[i]).ToArray();
                    _downloadQueue.Enqueue(new DownloadRequest(urls, newPath, destinationFolder, data.metadata[i], data.hds, data.dataHashPair[i]));
                    Interlocked.Increment(ref _totalDownloads);
                }
                // Set only after every request is enqueued; it is the denominator in
                // ReportProgress.
                _totalChunksCount = data.metadata.Length;
                return true;
            }
            else
            {
                return false;
            }
        }
        catch (Exception ex)
        {
            // Failures are logged and reported as false instead of being thrown, leaving the queue
            // empty or partly filled.
            _logger.LogError(ex, "Failed to initialize chd");
            return false;
        }
    }

    // --- IMultiFileDownloader Interface Implementations ---

    /// <summary>
    /// Pauses the downloads. The dedicated thread will wait when _isPaused is true.
    /// </summary>
    public void PauseCurrentDownload()
    {
        // Workers check the flag only between requests, so a chunk already downloading is not
        // interrupted.
        _isPaused = true;
        _logger.LogInformation("Download paused.");
    }

    /// <summary>
    /// Resumes downloads. The dedicated thread will continue when _isPaused is false.
    /// </summary>
    public void ResumeCurrentDownload()
    {
        _isPaused = false;
        _logger.LogInformation("Download resumed.");
    }

    /// <summary>Gets the ID of the currently processing file.</summary>
    public string GetCurrentDownloadingFileId()
    {
        // This simple implementation checks the active item
        return this.DownloadingItemId;
    }

    /// <summary>Gets the status of the downloader (Simplified).</summary>
    public Downloader.DownloadStatus GetCurrentDownloadStatus()
    {
        // Returns Running whatever the actual state is.
        return Downloader.DownloadStatus.Running;
    }

    // --- IDisposable Implementation ---
    public void Dispose()
    {
        // Note: Call Cancel() before Dispose() if you need a clean shutdown.
        _isPaused = false;
        // Only clears the pause flag and the byte total; the token and the queue are not touched
        // here.
        totalDownloadedBytes = 0;
    }

    public void Cancel()
    {
        // Cancelling stops in-flight HTTP reads and pause delays with OperationCanceledException,
        // and workers exit at their next check. Clearing the pause flag releases any worker
        // waiting on it.
        _cancellationTokenSource.Cancel();
        _isPaused = false; // Unblock any paused threads so they can terminate gracefully
    }

    /// <summary>
    /// One chunk to fetch, holding all its mirror URLs, its destination, the hds header value and
    /// its expected hash. RetryCount is mutable because the same instance is re-enqueued after each
    /// failed round.
    /// </summary>
    private class DownloadRequest
    {
        public string[] Url { get; }
        public string DestinationPath { get; }
        public string DestinationFolder { get; }
        public string FileName { get; }
        public string Hds { get; }
        public int RetryCount { get; set; }
        public HashNamePair DataPair { get; set; }

        public DownloadRequest(string[] url, string destinationPath, string destinationFolder, string fileName, string hds, HashNamePair dataPair)
        {
            Url = url;
            DestinationPath = destinationPath;
            DestinationFolder = destinationFolder;
            FileName = fileName;
            Hds = hds;
            RetryCount = 0;
            DataPair = dataPair;
        }
    }

}
