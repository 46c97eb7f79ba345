/*
 * Decides whether the internet is reachable by running checks in a fixed cascade and stopping at
 * the first that succeeds. The order is OS network access, two lists of HTTP endpoints, a DNS
 * lookup, ICMP pings, then TCP connects. Each stage is written into a CascadingConnectivityResult
 * as a step, and the winning stage or the final failure sets the overall status. Failure counts
 * and a skipped set live in static dictionaries shared by all calls: failed stages are counted,
 * stages past the limit are skipped on later calls, and any success clears both. A quick variant
 * runs a shorter cascade and returns only a bool.
 */
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Microsoft.Maui.Networking;

namespace LantaVia.Extenstions;

public static class CascadingConnectivityExtensions
{
    private static readonly HttpClient _httpClient = new() { Timeout = TimeSpan.FromSeconds(5) };
    /// <summary>
    /// Failure counts and skips are static and shared by every caller for the life of the process,
    /// in concurrent collections.
    /// </summary>
    private static readonly System.Collections.Concurrent.ConcurrentDictionary<string, int> _testFailureCount = new();
    /// <summary>
    /// Keys are the stage names used below ("basic", "primary-http", "secondary-http", "dns",
    /// "ping", "socket"). A key present here makes ShouldSkipTest skip that stage on every call
    /// until a success clears the set.
    /// </summary>
    private static readonly System.Collections.Concurrent.ConcurrentDictionary<string, bool> _permanentlySkippedTests = new();
    
    /// <summary>
    /// Tried in list order; the first URL to answer with a 2xx status ends the check.
    /// </summary>
    private static readonly List<string> _primaryUrls = new()
    {
        "https://www.google.com/generate_204",
        "https://detectportal.firefox.com/canonical.html",
        "https://www.msftconnecttest.com/connecttest.txt"
    };

    private static readonly List<string> _secondaryUrls = new()
    {
        "https://www.cloudflare.com",
        "https://www.microsoft.com",
        "https://httpbin.org/ip"
    };

    /// <summary>
    /// Used only as ping targets, tried in this order.
    /// </summary>
    private static readonly List<string> _dnsServers = new()
    {
        "8.8.8.8",
        "1.1.1.1",
        "208.67.222.222"
    };

    /// <summary>
    /// Records a step for every stage, skipped or not, in cascade order until a success, the
    /// cascading cut-off or an exception ends the run. A null options falls back to the defaults.
    /// </summary>
    public static async Task<CascadingConnectivityResult> IsInternetReachableCascadingAsync(
        this IConnectivity connectivity,
        CascadingOptions options = null)
    {
        options ??= new CascadingOptions();
        var result = new CascadingConnectivityResult
        {
            StartTime = DateTime.UtcNow
        };

        // Each stage adds a step and runs its check. On success it marks the step and the overall
        // result, clears all counts and returns. On failure it marks the step and, for stages
        // after basic, counts the failure.
        try
        {
            // 0. Basic network check
            if (!ShouldSkipTest("basic", options))
            {
                result.AddStep("Basic Connectivity Check", skipped: false);
                var networkAccess = connectivity.NetworkAccess;
                // Only NetworkAccess.Internet ends the run here; values such as
                // ConstrainedInternet or Local fall through to the HTTP checks.
                if (networkAccess == NetworkAccess.Internet)
                {
                    result.SetStepSuccess("Basic Connectivity Check", "Network access available");
                    result.SetSuccess("Basic Connectivity Check", "Network access available");
                    ResetFailureCount("basic");
                    return result;
                }
                result.SetStepFailed("Basic Connectivity Check", "No network access detected");
                // A failed basic check is not counted, so the quick OS check is always tried and
                // sees the network return.
            }
            else
            {
                result.AddStep("Basic Connectivity Check", skipped: true);
            }

            // 1. Primary HTTP endpoints
            if (!ShouldSkipTest("primary-http", options))
            {
                result.AddStep("Primary HTTP Check", skipped: false);
                var primaryResult = await TestHttpEndpoints(_primaryUrls, options.PrimaryTimeout);
                if (primaryResult.Success)
                {
                    result.SetStepSuccess("Primary HTTP Check", $"Connected via {primaryResult.SuccessfulUrl}");
                    result.SetSuccess("Primary HTTP Check", $"Connected via {primaryResult.SuccessfulUrl}");
                    ResetFailureCount("primary-http");
                    return result;
                }
                result.SetStepFailed("Primary HTTP Check", $"All primary endpoints failed: {primaryResult.LastError}");
                TrackFailure("primary-http", options);
                
                // With cascading off, only the basic and primary checks can run.
                if (!options.EnableCascading)
                {
                    result.SetFailed("Primary HTTP Check", "Cascading disabled, stopping here");
                    return result;
                }
            }
            else
            {
                result.AddStep("Primary HTTP Check", skipped: true);
                if (!options.EnableCascading)
                {
                    result.SetFailed("Primary HTTP Check", "Cascading disabled, stopping here");
                    return result;
                }
            }

            // 2. Secondary HTTP endpoints (only if enabled and first failed)
            if (options.EnableSecondaryHttp && !ShouldSkipTest("secondary-http", options))
            {
                result.AddStep("Secondary HTTP Check", skipped: false);
                var secondaryResult = await TestHttpEndpoints(_secondaryUrls, options.SecondaryTimeout);
                if (secondaryResult.Success)
                {
                    result.SetStepSuccess("Secondary HTTP Check", $"Connected via {secondaryResult.SuccessfulUrl}");
                    result.SetSuccess("Secondary HTTP Check", $"Connected via {secondaryResult.SuccessfulUrl}");
                    ResetFailureCount("secondary-http");
                    return result;
                }
                result.SetStepFailed("Secondary HTTP Check", $"All secondary endpoints failed: {secondaryResult.LastError}");
                TrackFailure("secondary-http", options);
            }
            else
            {
                result.AddStep("Secondary HTTP Check", skipped: true);
            }

            // 3. DNS resolution test
            if (options.EnableDnsTest && !ShouldSkipTest("dns", options))
            {
                result.AddStep("DNS Resolution Test", skipped: false);
                var dnsResult = await TestDnsResolution(options.DnsTimeout);
                if (dnsResult.Success)
                {
                    result.SetStepSuccess("DNS Resolution Test", $"DNS resolution working: {dnsResult.Message}");
                    result.SetSuccess("DNS Resolution Test", $"DNS resolution working: {dnsResult.Message}");
                    ResetFailureCount("dns");
                    return result;
                }
                result.SetStepFailed("DNS Resolution Test", $"DNS resolution failed: {dnsResult.Message}");
                TrackFailure("dns", options);
            }
            else
            {
                result.AddStep("DNS Resolution Test", skipped: true);
            }

            // 4. ICMP Ping (with device capability detection)
            if (options.EnablePingTest && !ShouldSkipTest("ping", options))
            {
                result.AddStep("ICMP Ping Test", skipped: false);
                var pingResult = await TestPingConnectivity(options.PingTimeout);
                if (pingResult.Success)
                {
                    result.SetStepSuccess("ICMP Ping Test", $"Ping successful: {pingResult.Message}");
                    result.SetSuccess("ICMP Ping Test", $"Ping successful: {pingResult.Message}");
                    ResetFailureCount("ping");
                    return result;
                }
                result.SetStepFailed("ICMP Ping Test", $"Ping failed: {pingResult.Message}");
                TrackFailure("ping", options);
            }
            else
            {
                result.AddStep("ICMP Ping Test", skipped: true);
            }

            // 5. Socket connectivity test
            if (options.EnableSocketTest && !ShouldSkipTest("socket", options))
            {
                result.AddStep("Socket Connectivity Test", skipped: false);
                var socketResult = await TestSocketConnectivity(options.SocketTimeout);
                if (socketResult.Success)
                {
                    result.SetStepSuccess("Socket Connectivity Test", $"Socket connection successful: {socketResult.Message}");
                    result.SetSuccess("Socket Connectivity Test", $"Socket connection successful: {socketResult.Message}");
                    ResetFailureCount("socket");
                    return result;
                }
                result.SetStepFailed("Socket Connectivity Test", $"Socket connection failed: {socketResult.Message}");
                TrackFailure("socket", options);
            }
            else
            {
                result.AddStep("Socket Connectivity Test", skipped: true);
            }

            // All tests failed
            result.SetFailed("All Methods", "All connectivity verification methods failed");
            return result;
        }
        catch (Exception ex)
        {
            // Exceptions become a Failed result rather than being rethrown, and the steps recorded
            // before the exception stay in Steps.
            result.SetFailed("Exception", $"Unexpected error: {ex.Message}");
            return result;
        }
        finally
        {
            // The finally block runs on every return path; result is a reference, so the returned
            // object already carries EndTime and Duration when the caller reads it.
            result.EndTime = DateTime.UtcNow;
            result.Duration = result.EndTime - result.StartTime;
        }
    }

    // Quick version also respects permanent capability detection
    public static async Task<bool> IsInternetReachableQuickCascadingAsync(
        this IConnectivity connectivity,
        bool skipPing = true)
    {
        // This path reads Connectivity.Current rather than the connectivity argument. It uses
        // fixed short timeouts, records no steps and never changes the failure counts.
        if (Connectivity.Current.NetworkAccess == NetworkAccess.Internet)
            return true;

        // Quick HTTP test first
        var result = await TestHttpEndpoints(_primaryUrls, TimeSpan.FromSeconds(3));
        // HTTP and DNS run here even if the full cascade has them in the skipped set; only ping
        // consults ShouldSkipTest.
        if (result.Success)
            return true;

        // Quick DNS test (skip ping for speed unless explicitly needed)
        var dnsResult = await TestDnsResolution(TimeSpan.FromSeconds(2));
        if (dnsResult.Success)
            return true;

        // Ping test (respects device capability detection)
        if (!skipPing && !ShouldSkipTest("ping", new CascadingOptions()))
        {
            // ShouldSkipTest gets fresh default options, so a single recorded ping failure keeps
            // ping from running. At a count of 3 the check also adds ping to the shared skipped
            // set.
            var pingResult = await TestPingConnectivity(TimeSpan.FromSeconds(2));
            if (pingResult.Success)
                return true;
        }

        return false;
    }

    // Additional methods for ping control:
    public static void ResetPingCapability(this IConnectivity connectivity)
    {
        // ResetFailureCount clears every stage's count and the whole skipped set, not only ping's,
        // so this re-enables all stages at once.
        ResetFailureCount("ping");
        _permanentlySkippedTests.TryRemove("ping", out _);
    }

    public static bool IsPingSupported(this IConnectivity connectivity)
    {
        // Returns false only once ping is in the skipped set. The first-failure rule skips ping
        // without adding it there, so this can return true while ping is being skipped.
        return !_permanentlySkippedTests.ContainsKey("ping");
    }

    public static DeviceCapabilityInfo GetDeviceCapabilities(this IConnectivity connectivity)
    {
        // A snapshot of the shared dictionaries at call time; a stage with no entry reads as
        // supported with zero failures.
        return new DeviceCapabilityInfo
        {
            PingSupported = !_permanentlySkippedTests.ContainsKey("ping"),
            DnsSupported = !_permanentlySkippedTests.ContainsKey("dns"),
            SocketSupported = !_permanentlySkippedTests.ContainsKey("socket"),
            PingFailureCount = _testFailureCount.GetValueOrDefault("ping", 0),
            DnsFailureCount = _testFailureCount.GetValueOrDefault("dns", 0),
            SocketFailureCount = _testFailureCount.GetValueOrDefault("socket", 0)
        };
    }

    /// <summary>
    /// Once a test reaches the failure limit it is added to the skipped set, until a check
    /// succeeds and clears the counts and the set.
    /// </summary>
    private static bool ShouldSkipTest(string testType, CascadingOptions options)
    {
        // Check if permanently skipped
        if (_permanentlySkippedTests.ContainsKey(testType))
            return true;

        // Check adaptive skipping based on failure count
        if (options.AdaptiveSkipping)
        {
            // Stages enter the skipped set here, when they are asked about, not in TrackFailure.
            // With a limit of 0 or less, even a stage that never failed is skipped.
            var failures = _testFailureCount.GetValueOrDefault(testType, 0);
            if (failures >= options.MaxFailedAttemptsBeforeSkip)
            {
                _permanentlySkippedTests.TryAdd(testType, true);
                return true;
            }
        }

        // Special handling for ping on supported/unsupported devices
        if (testType == "ping" && options.SkipPingOnFirstFailure)
        {
            // Runs only after the limit check passed, and it doesn't add ping to the skipped set.
            // Ping is skipped while its count is above 0 and runs again once a success clears the
            // counts. Example: a ping count of 1 with a limit of 3 returns true here.
            return _testFailureCount.ContainsKey("ping") && _testFailureCount["ping"] > 0;
        }

        return false;
    }

    private static void TrackFailure(string testType, CascadingOptions options)
    {
        // With AdaptiveSkipping off, this call's failures aren't counted, so they can't trigger
        // either the limit or the first-failure ping rule.
        if (!options.AdaptiveSkipping) return;
        
        // Example: counts go 0 → 1 → 2 → 3, and the next check at the default limit skips the test
        // until a check succeeds.
        _testFailureCount[testType] = _testFailureCount.GetValueOrDefault(testType, 0) + 1;
    }

    private static void ResetFailureCount(string testType)
    {
        // A success means the network is back: every check is counted and tried afresh.
        _testFailureCount.Clear();
        _permanentlySkippedTests.Clear();
    }

    /// <summary>
    /// The client's timeout caps each request, not the whole list: with the primary default of 5 s
    /// and 3 URLs, this check can take up to about 15 s.
    /// </summary>
    private static async Task<HttpTestResult> TestHttpEndpoints(List<string> urls, TimeSpan timeout)
    {
        using var client = new HttpClient { Timeout = timeout };
        
        foreach (var url in urls)
        {
            try
            {
                using var response = await client.GetAsync(url);
                if (response.IsSuccessStatusCode)
                {
                    return new HttpTestResult { Success = true, SuccessfulUrl = url };
                }
            }
            catch (Exception ex)
            {
                // Only the last URL's exception is reported; errors from earlier URLs are dropped.
                // If the last URL answers with a non-2xx status, the generic message below is
                // returned instead.
                if (url == urls.Last())
                {
                    return new HttpTestResult { Success = false, LastError = ex.Message };
                }
            }
        }

        return new HttpTestResult { Success = false, LastError = "All endpoints failed" };
    }

    private static async Task<TestResult> TestDnsResolution(TimeSpan timeout)
    {
        try
        {
            // The token bounds the lookup. Cancellation surfaces as an exception and comes back
            // through the catch as a failed result with its message.
            using var cts = new CancellationTokenSource(timeout);
            var addresses = await Dns.GetHostAddressesAsync("www.google.com", cts.Token);
            
            if (addresses?.Length > 0)
            {
                return new TestResult 
                { 
                    Success = true, 
                    Message = $"Resolved to {addresses.Length} addresses" 
                };
            }
            
            return new TestResult { Success = false, Message = "No addresses resolved" };
        }
        catch (Exception ex)
        {
            return new TestResult { Success = false, Message = ex.Message };
        }
    }

    private static async Task<TestResult> TestPingConnectivity(TimeSpan timeout)
    {
        foreach (var host in _dnsServers)
        {
            try
            {
                using var ping = new Ping();
                // The timeout is passed as whole milliseconds per host, so the 3 s default allows
                // three 3000 ms attempts across the list.
                var reply = await ping.SendPingAsync(host, (int)timeout.TotalMilliseconds);
                
                // Any other reply status, such as a timeout, moves on to the next host without a
                // recorded reason.
                if (reply.Status == IPStatus.Success)
                {
                    return new TestResult 
                    { 
                        Success = true, 
                        Message = $"Ping to {host} successful ({reply.RoundtripTime}ms)" 
                    };
                }
            }
            catch (Exception ex)
            {
                if (host == _dnsServers.Last())
                {
                    return new TestResult { Success = false, Message = ex.Message };
                }
            }
        }
        
        return new TestResult { Success = false, Message = "All ping attempts failed" };
    }

    private static async Task<TestResult> TestSocketConnectivity(TimeSpan timeout)
    {
        var endpoints = new[] 
        { 
            ("www.google.com", 80),
            ("www.microsoft.com", 80),
            ("1.1.1.1", 53)
        };

        foreach (var endpoint in endpoints)
        {
            try
            {
                using var client = new TcpClient();
                var connectTask = client.ConnectAsync(endpoint.Item1, endpoint.Item2);
                
                // Task.WhenAny doesn't rethrow, so a refused or faulted connect leaves Connected
                // false and the loop moves on. On timeout the loop also moves on, and the client
                // is disposed with the connect still pending.
                var timeoutTask = Task.Delay(timeout);
                var completedTask = await Task.WhenAny(connectTask, timeoutTask);
                
                if (completedTask == connectTask && client.Connected)
                {
                    return new TestResult 
                    { 
                        Success = true, 
                        Message = $"Socket connection to {endpoint.Item1}:{endpoint.Item2} successful" 
                    };
                }
            }
            catch (Exception ex)
            {
                // Tuples compare by value, so this matches the last endpoint even though the loop
                // variable is a copy.
                if (endpoint == endpoints.Last())
                {
                    return new TestResult { Success = false, Message = ex.Message };
                }
            }
        }
        
        return new TestResult { Success = false, Message = "All socket connections failed" };
    }
}

/// <summary>
/// Where a stage tries several targets, the timeouts apply per request, ping or connect. The quick
/// check never takes caller options; it passes fresh defaults to ShouldSkipTest for ping.
/// </summary>
public class CascadingOptions
{
    public bool EnableCascading { get; set; } = true;
    public TimeSpan PrimaryTimeout { get; set; } = TimeSpan.FromSeconds(5);
    public TimeSpan SecondaryTimeout { get; set; } = TimeSpan.FromSeconds(7);
    public TimeSpan DnsTimeout { get; set; } = TimeSpan.FromSeconds(3);
    public TimeSpan PingTimeout { get; set; } = TimeSpan.FromSeconds(3);
    public TimeSpan SocketTimeout { get; set; } = TimeSpan.FromSeconds(4);
    public bool EnablePingTest { get; set; } = true;
    public bool EnableDnsTest { get; set; } = true;
    public bool EnableSocketTest { get; set; } = true;
    public bool EnableSecondaryHttp { get; set; } = true;
    public bool SkipPingOnFirstFailure { get; set; } = true;
    public bool AdaptiveSkipping { get; set; } = true;
    /// <summary>
    /// ShouldSkipTest compares with &gt;=, so at 3 a stage's third counted failure makes the next
    /// call skip it.
    /// </summary>
    public int MaxFailedAttemptsBeforeSkip { get; set; } = 3;
}

public class CascadingConnectivityResult
{
    public bool IsConnected => Status == ConnectivityStatus.Success;
    public ConnectivityStatus Status { get; private set; }
    public string SuccessfulMethod { get; private set; } = string.Empty;
    public string FailureReason { get; private set; } = string.Empty;
    public List<ConnectivityStep> Steps { get; } = new();
    public DateTime StartTime { get; set; }
    public DateTime EndTime { get; set; }
    public TimeSpan Duration { get; set; }

    internal void AddStep(string stepName, bool skipped = false)
    {
        Steps.Add(new ConnectivityStep 
        { 
            Name = stepName, 
            StartTime = DateTime.UtcNow,
            Skipped = skipped,
            Message = skipped ? "Skipped - Not supported on this device" : string.Empty
        });
    }

    internal void SetStepSuccess(string stepName, string message)
    {
        // Matches the newest step with that name; a name with no step is ignored without error.
        var step = Steps.LastOrDefault(s => s.Name == stepName);
        if (step != null)
        {
            step.Success = true;
            step.Message = message;
            step.EndTime = DateTime.UtcNow;
        }
    }

    internal void SetStepFailed(string stepName, string message)
    {
        var step = Steps.LastOrDefault(s => s.Name == stepName);
        if (step != null)
        {
            step.Success = false;
            step.Message = message;
            step.EndTime = DateTime.UtcNow;
        }
    }

    internal void SetSuccess(string method, string message)
    {
        Status = ConnectivityStatus.Success;
        SuccessfulMethod = method;
        // Passing the method as the step name lets SetSuccess also mark the matching step; in the
        // cascade that step was already marked with the same message.
        SetStepSuccess(method, message); // ✅ Marks the final step as success
    }

    /// <summary>
    /// Only the status and reason change; the method isn't stored and no step is touched, so a name
    /// like "All Methods" needs no step of its own.
    /// </summary>
    internal void SetFailed(string method, string reason)
    {
        Status = ConnectivityStatus.Failed;
        FailureReason = reason;
    }
}

public class ConnectivityStep
{
    public string Name { get; set; } = string.Empty;
    public bool Success { get; set; }
    public bool Skipped { get; set; }
    public string Message { get; set; } = string.Empty;
    public DateTime StartTime { get; set; }
    public DateTime EndTime { get; set; }
    public TimeSpan Duration => EndTime - StartTime;
}

public class DeviceCapabilityInfo
{
    public bool PingSupported { get; set; }
    public bool DnsSupported { get; set; }
    public bool SocketSupported { get; set; }
    public int PingFailureCount { get; set; }
    public int DnsFailureCount { get; set; }
    public int SocketFailureCount { get; set; }
}

internal class HttpTestResult
{
    public bool Success { get; set; }
    public string SuccessfulUrl { get; set; } = string.Empty;
    public string LastError { get; set; } = string.Empty;
}

internal class TestResult
{
    public bool Success { get; set; }
    public string Message { get; set; } = string.Empty;
}

/// <summary>
/// Failed comes first, so a result that never reached SetSuccess reads as not connected.
/// </summary>
public enum ConnectivityStatus
{
    Failed,
    Success,
}
