/*
 * Picks the best of several mirror URLs by downloading up to the first megabyte from each at the
 * same time and timing it. Each test records time to response headers as latency and total time
 * and bytes as throughput; failed or timed-out tests drop out. The fastest result wins, except
 * that when the last listed URL is fastest a latency threshold decides between it and the
 * runner-up. The choice, the network type and all results are stored through the user info
 * container, which the getters read back, and the run's log and per-URL numbers can go to a
 * caller-supplied server callback.
 */
using System;
using System.Net.Http;
using System.Diagnostics;
using System.Management; // For Windows WiFi metrics
using System.Runtime.InteropServices; // For Windows API calls
using System.Linq;
using System.Collections.Generic; // For List<string> _logBuffer

using System.Net.NetworkInformation;
using System.Net.Http.Headers; // Add this for RangeHeaderValue
using System.Text.Json;
using System.Threading.Tasks;
using LantaVia.ApiService.NetworkModels;

using LantaVia.Utils;

namespace LantaVia.ApiService;

public class LatencyChecker
{
    private LantaVia.Utils.ServerLogger serverLogger;

    /// <summary>
    /// Stores the chosen mirror and its results; the getters below read from it rather than from
    /// this object.
    /// </summary>
    private readonly IUserInfoContainer _userInfoContainer;



    // Static HTTP client to avoid port exhaustion and connection latency
    private static readonly HttpClient _httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

    /// <summary>
    /// Static, so every instance shares one log, and each run clears it first.
    /// </summary>
    private static readonly List<string> _logBuffer = new List<string>();

    public LatencyChecker(IUserInfoContainer userInfoContainer, LantaVia.Utils.ServerLogger serverLogger)
    {
        _userInfoContainer = userInfoContainer;
        this.serverLogger = serverLogger;
    }

    
    
    /// <summary>
    /// minLatencyMs matters only when the last URL is fastest. Stored mirror info changes only when
    /// at least one test succeeds.
    /// </summary>
    public async Task LogBestVideoUrlAsync(List<string> videoUrls , bool logToServer , int minLatencyMs , Func<string, string, string, Task> serverLogger = null)
    {
        _logBuffer.Clear();
        _log("\n🎬✨ Let the Great Mirror Showdown begin!\n");

        // Returns before any network call, leaving the stored mirror info as it was.
        if (videoUrls == null || !videoUrls.Any())
        {
            _log("🤷‍♂ No URLs? I can't test what doesn't exist.\n");
            return;
        }

        // Detected once before the tests; detection errors become part of the returned text
        // instead of stopping the run.
        var secret_handshake = await GetNetworkTypeAsync();
        _log($"📡 Network Type Detected: {secret_handshake}\n");

        var testStartTime = DateTime.UtcNow;

        // Parallel tasks for all URL tests
        var tasks = videoUrls.Select(url => TestAndLogMirrorAsync(url)).ToArray();
        // All tests run concurrently; each catches its own errors and yields null, so one failing
        // mirror does not fail the whole wait.
        var results = await Task.WhenAll(tasks);

        var validResults = results.Where(r => r != null).ToList();

        // When every test fails, nothing is stored and nothing is sent to the server.
        if (!validResults.Any())
        {
            _log("😵‍💫 All mirrors failed. Time to panic... or maybe try again later.\n");
            return;
        }

        // Build dictionary from valid results only
        var test_tales = new Dictionary<string, object>();
        // Keyed by URL, so a URL listed twice keeps only its later result; speed is kept as text
        // with two decimals for the JSON log.
        foreach (var result in validResults)
        {
            if (result != null)
            {
                test_tales[result.Url] = new
                {
                    latency = result.Latency,
                    duration = result.Duration,
                    bytes = result.Bytes,
                    speed = result.Speed.ToString("F2")
                };
            }
        }

        // Fastest first, so First is the fastest result and the first entry that is not the last
        // URL is the fastest of the rest.
        validResults = validResults.OrderByDescending(r => r?.Speed).ToList();

        // Taken from the input, even if that URL's test failed; then it never matches the fastest
        // result.
        var lastUrl = videoUrls.Last();
        var bestResult = validResults.First();

        MirrorTestResult best;


        if (bestResult != null && bestResult.Url == lastUrl && validResults.Count > 1)
        {
            var secondBest = validResults.FirstOrDefault(r => r?.Url != lastUrl) ?? bestResult;
            var lastResult = validResults.FirstOrDefault(r => r?.Url == lastUrl) ?? bestResult;

            _log("🧐 Fastest is the last mirror. Evaluating latency preference...\n");


            _log($"   ⏱ Second Best Latency: {secondBest.Latency} ms");
            _log($"   ⏱ Last Mirror Latency: {lastResult.Latency} ms");
            _log($"   ⚙ Latency Threshold: {minLatencyMs} ms");

            // With a 200 ms threshold, a runner-up at 350 ms and the last mirror at 120 ms, the
            // last mirror is kept; with the runner-up at 150 ms, the runner-up wins even though it
            // is slower.
            if (secondBest.Latency > minLatencyMs && !(lastResult.Latency > minLatencyMs))
            {
                _log("⚡ Latency is better for the last mirror. Choosing it instead.\n");
                best = lastResult;
            }
            else
            {
                _log("🚫 Preferring second best due to high latency on last.\n");
                best = secondBest;
            }
        }
        else
        {
            best = bestResult;
        }

        _log("🏆 Drumroll please... 🥁");
        // This pause comes before TotalTestDuration is computed, so that figure includes the 500
        // ms.
        await Task.Delay(500);
        _log("🎯 The Fastest Mirror is:\n");
        _log($"   🔗 URL: {best.Url}");
        _log($"   🚀 Latency: {best.Latency} ms");
        _log($"   ⏱ Total Time: {best.Duration} ms");
        _log($"   ⚡ Speed: {best.Speed:F2} KB/s");
        _log($"   📊 Bytes: {best.Bytes}");
        _log("   👑 Crowned Champion of the Internet Arena!\n");
        _log($"🚨 USE THIS URL FOR DOWNLOAD: {best.Url}\n");

        // New MirrorTestInfo created here:
        var mirrorInfo = new MirrorTestInfo
        {
            BestUrl = best.Url,
            BestLatency = best.Latency,
            BestSpeed = best.Speed,
            NetworkType = secret_handshake,
            TestedUrls = validResults,   // your list of all successful tests
            TestTimestamp = testStartTime,
            TotalTestDuration = (int)(DateTime.UtcNow - testStartTime).TotalMilliseconds
        };

        // Unified update
        _userInfoContainer.updateMirrorTestInfo(mirrorInfo);

        // serverLogger here is the method's callback parameter, which hides the field of the same
        // name; without a callback nothing is sent even when logToServer is true. The JSON holds
        // successful tests only.
        if (logToServer && serverLogger != null)
        {
            var logText = string.Join("\n", _logBuffer);
            var jsonLog = JsonSerializer.Serialize(test_tales, new JsonSerializerOptions { WriteIndented = true });
            await serverLogger(logText, jsonLog, "URL_INSPECTION_WIN");
        }
    }

    /// <summary>
    /// Lines are added to the shared buffer while other tests run, so lines from different mirrors
    /// may interleave.
    /// </summary>
    private async Task<MirrorTestResult?> TestAndLogMirrorAsync(string url)
    {
        _log($"🚀 Testing: {url}");

        var result = await MeasureLatencyAndDownloadSpeedAsync(url);

        if (result != null)
        {
            _log($"   🕵‍♂ Results for:");
            _log($"   🔗 URL: {url}");
            _log($"   🔌 Latency: {result.Latency} ms ⏱");
            _log($"   🧮 Download Time: {result.Duration} ms");
            _log($"   📦 Data Received: {result.Bytes} bytes");
            _log($"   ⚡ Speed: {result.Speed:F2} KB/s");
            _log($"   ✅ Verdict: Pretty decent! 🎉\n");
        }
        else
        {
            _log($"   💀 This mirror ghosted us! Moving on... 👻\n");
        }

        return result;
    }


    private async Task<string> GetNetworkTypeAsync()
    {
        try
        {
            // Reports none without inspecting interfaces when no network is available; any
            // exception becomes a detection_failed string, so this method does not throw.
            if (!NetworkInterface.GetIsNetworkAvailable()) return "none";

            return await GetWindowsNetworkTypeAsync();

        }
        catch (Exception ex)
        {
            return $"detection_failed ({ex.Message})";
        }
    }

    private async Task<string> GetWindowsNetworkTypeAsync()
    {
        // Only interfaces that are up and not loopback count, highest reported speed first, and
        // the first one matching a rule decides the answer.
        var activeInterfaces = NetworkInterface.GetAllNetworkInterfaces()
            .Where(ni => ni.OperationalStatus == OperationalStatus.Up
                      && ni.NetworkInterfaceType != NetworkInterfaceType.Loopback)
            .OrderByDescending(ni => ni.Speed)
            .ToArray();

        foreach (var ni in activeInterfaces)
        {
            var speed = ni.Speed;
            var type = ni.NetworkInterfaceType;
            var name = ni.Name.ToLower();

            if (type == NetworkInterfaceType.Ethernet || type == NetworkInterfaceType.GigabitEthernet)
            {
                // Speed is in bits per second, so 1,000,000,000 prints as 1000 Mbps.
                return $"ethernet ({speed / 1_000_000} Mbps)";
            }

            if (type == NetworkInterfaceType.Wireless80211)
            {
                return await GetWifiDetailsAsync(ni);
            }

            // Other types are matched by lowercase name; an interface matching no rule lets the
            // loop try the next one.
            if (name.Contains("usb") || name.Contains("mobile") || name.Contains("cellular"))
            {
                return $"mobile_tethering";
            }
        }
        // Reached when interfaces are up but none matched a rule.
        return activeInterfaces.Any() ? "unknown_connection" : "none";
    }

    private async Task<string> GetWifiDetailsAsync(NetworkInterface wifiInterface)
    {
        try
        {
            // Escapes backslashes and single quotes for the WMI query text and turns spaces into %
            // wildcards; the pattern is wrapped in % so it matches anywhere in the instance name.
            var namePattern = wifiInterface.Name.Replace("\\", "\\\\").Replace("'", "\\'").Replace(" ", "%");
            using var searcher = new ManagementObjectSearcher(@"SELECT * FROM MSNdis_80211_ReceivedSignalStrength WHERE InstanceName LIKE '%" + namePattern + "%'");
            var collection = searcher.Get();

            if (collection.Count > 0)
            {
                var obj = collection.Cast<ManagementObject>().First();
                int signalStrength = Convert.ToInt32(obj["Ndis80211ReceivedSignalStrength"]);

                // Maps the reading linearly onto 0 to 100: -60 gives 80, -40 gives 120 and is
                // capped at 100, -110 gives -20 and becomes 0.
                int signalQuality = Math.Max(0, Math.Min(100, (signalStrength + 100) * 2));
                return $"wifi ({wifiInterface.Speed / 1_000_000} Mbps, {signalQuality}% signal)";
            }
        }
        catch
        {
            // Continue without signal strength if WMI query fails
        }

        // Used when no instance matches or the query throws.
        return $"wifi ({wifiInterface.Speed / 1_000_000} Mbps)";
    }

    private async Task<MirrorTestResult?> MeasureLatencyAndDownloadSpeedAsync(string url)
    {
        // A string that is not an absolute URI fails without sending a request.
        if (!Uri.TryCreate(url, UriKind.Absolute, out Uri? uri))
        {
            _log($"   💥 Invalid URL format: {url}\n");
            return null;
        }

        try
        {
            // One 10 second budget covers both the headers and the body read; the shared client
            // also has its own 10 second timeout.
            using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(10));

            var totalWatch = Stopwatch.StartNew();
            var latencyWatch = Stopwatch.StartNew();

            using var request = new HttpRequestMessage(HttpMethod.Get, uri);
            // Bytes 0 to 1048575 inclusive, 1,048,576 bytes; a server that ignores Range sends the
            // whole body, which is read until the deadline.
            request.Headers.Range = new RangeHeaderValue(0, 1048575); // Read only first 1MB

            // ResponseHeadersRead lets the call return once headers arrive, which makes the
            // latency figure the time to headers.
            using var response = await _httpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cts.Token);

            latencyWatch.Stop(); // Latency measured at header response

            int latency = (int)latencyWatch.ElapsedMilliseconds;

            // The status code is not checked, so an error response is measured from whatever body
            // it carries.
            byte[] responseBytes = await response.Content.ReadAsByteArrayAsync(cts.Token);

            totalWatch.Stop();

            int duration = (int)totalWatch.ElapsedMilliseconds;
            int bytes = responseBytes.Length;

            // KB per second over the whole time, latency included: 1,048,576 bytes in 2000 ms
            // gives 1024 / 2 = 512 KB/s; a 0 ms duration gives infinity, or NaN when no bytes
            // arrived.
            double speed = bytes / 1024.0 / (duration / 1000.0);

            return new MirrorTestResult
            {
                Url = url,
                Latency = latency,
                Duration = duration,
                Bytes = bytes,
                Speed = speed
            };
        }
        catch (OperationCanceledException)
        {
            // Also catches the client's own timeout, whose exception derives from this type.
            _log($"   ⏰ Timeout: This mirror took longer than 10 seconds to respond. Ain't nobody got time for that!\n");
        }
        catch (Exception e)
        {
            _log($"   💥 Boom! Error testing {url}: {e.Message}\n");
        }

        return null;
    }


    /// <summary>
    /// Only appends; the buffer is read by GetLogText or sent at the end of a run.
    /// </summary>
    private void _log(string message)
    {
        _logBuffer.Add(message);
    }

    /// <summary>
    /// Gets the current log text including best URL information.
    /// </summary>
    /// <returns>The log text as string.</returns>
    public string GetLogText()
    {
        // The buffer is static, so this returns the lines of the latest run from whichever
        // instance ran it.
        return string.Join("\n", _logBuffer);
    }

    /// <summary>
    /// Gets the best URL directly for immediate use.
    /// </summary>
    /// <returns>The best performing URL or null if none available.</returns>
    public string? GetBestUrl()
    {
        return _userInfoContainer.getMirrorTestInfo()?.BestUrl;
    }

    /// <summary>
    /// Gets the complete test result including latency and speed metrics.
    /// Useful for making intelligent decisions about mirror URL usage.
    /// </summary>
    /// <returns>Complete mirror test result or null if no test has been completed.</returns>
    public MirrorTestInfo? GetLastMirrorTest()
    {
        return _userInfoContainer.getMirrorTestInfo();
    }

    /// <summary>
    /// Checks whether the stored mirror test is not older than the given age.
    /// </summary>
    public bool IsTestDataFresh(TimeSpan maxAge)
    {
        var info = _userInfoContainer.getMirrorTestInfo();
        if (info == null) return false;

        // Age counts from the start of the test run: with a one hour maxAge, a run started 30
        // minutes ago is fresh and one started 90 minutes ago is not.
        return DateTime.UtcNow - info.TestTimestamp <= maxAge;
    }

    /// <summary>
    /// This methods is for the caller if he wants to manually reset the information and test again.
    /// </summary>
    public void ClearMirrorTestData()
    {
        _userInfoContainer.deleteMirrorTestInfo();
    }

    /// <summary>
    /// The static client is shared by every LatencyChecker instance and kept for the process, so
    /// an instance has nothing of its own to release.
    /// </summary>
    public void Dispose()
    {
    }
}
