/*
 * Reads and changes the DNS servers of the machine's IP-enabled network adapters through WMI's
 * Win32_NetworkAdapterConfiguration class. GetActiveNetworkAdapters is the shared source for the
 * status, toggle and set members: it queries the adapters and drops any whose description is empty
 * or contains a virtual or VPN keyword. IsUsingCloudflare looks only at each adapter's first DNS
 * server, and ToggleDNS uses that answer to choose between SetCloudflareDNS and SetAutomaticDNS.
 * The two set methods call SetDNSServerSearchOrder on each adapter and report through
 * DNSOperationResult instead of throwing, and the Async variants run the same work on the thread
 * pool.
 */
using System.Management;

namespace LantaVia.Utils
{
    public class DNSSettingsManager
    {
        /// <summary>
        /// SetCloudflareDNS writes CLOUDFLARE_PRIMARY then CLOUDFLARE_SECONDARY as the search
        /// order, but detection compares only the primary.
        /// </summary>
        private const string CLOUDFLARE_PRIMARY = "1.1.1.1";
        private const string CLOUDFLARE_SECONDARY = "8.8.8.8";

        public static bool IsUsingCloudflare
        {
            get
            {
                try
                {
                    var adapters = GetActiveNetworkAdapters();
                    // True as soon as one adapter qualifies. With one switched adapter and one
                    // automatic adapter the machine reports Cloudflare, so ToggleDNS would set
                    // both to automatic. An empty adapter list gives false.
                    return adapters.Any(adapter => IsAdapterUsingCloudflare(adapter));
                }
                catch
                {
                    // Any WMI failure reads as "not Cloudflare", which makes ToggleDNS attempt
                    // SetCloudflareDNS.
                    return false;
                }
            }
        }

        public static string CurrentDNSDescription
        {
            get
            {
                try
                {
                    // The text is fixed per branch and does not list the servers actually
                    // configured.
                    return IsUsingCloudflare 
                        ? "Cloudflare DNS (1.1.1.1) - Fast & Secure"
                        : "Automatic DNS (ISP Default)";
                }
                catch
                {
                    return "Unable to determine DNS settings";
                }
            }
        }

        /// <summary>
        /// The state check and the change each run their own adapter query, so the adapters changed
        /// can differ from those checked.
        /// </summary>
        public static DNSOperationResult ToggleDNS()
        {
            if (IsUsingCloudflare)
            {
                return SetAutomaticDNS();
            }
            else
            {
                return SetCloudflareDNS();
            }
        }

        public static DNSOperationResult SetCloudflareDNS()
        {
            try
            {
                var adapters = GetActiveNetworkAdapters();

                // This also covers a failed WMI query, because GetActiveNetworkAdapters swallows
                // its exception and returns an empty list.
                if (!adapters.Any())
                {
                    return DNSOperationResult.CreateError("No active network adapters found");
                }

                // One adapter accepting the change is enough for an overall success. lastError
                // keeps only the most recent adapter's failure text.
                bool success = false;
                string lastError = "";

                foreach (var adapter in adapters)
                {
                    try
                    {
                        // SetDNSServerSearchOrder takes a single string[] parameter, so the server
                        // array is wrapped as the only element of the argument array.
                        object result = adapter.InvokeMethod("SetDNSServerSearchOrder", new object[] { new string[] {
                            CLOUDFLARE_PRIMARY,
                            CLOUDFLARE_SECONDARY
                        } });

                        // The WMI method returns a uint code. Zero means applied, 1 applied with a
                        // restart required; every other code is counted as a failure here.
                        uint returnValue = (uint)result;

                        if (returnValue == 0 || returnValue == 1)
                        {
                            success = true;
                        }
                        else
                        {
                            lastError = GetErrorMessage(returnValue);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Catching per adapter keeps one failing adapter from stopping the loop
                        // over the rest.
                        lastError = ex.Message;
                    }
                }

                if (success)
                {
                    return DNSOperationResult.CreateSuccess("DNS switched to Cloudflare successfully");
                }
                else
                {
                    // Reached only when no adapter succeeded. For example, code 91 on every
                    // adapter gives "Failed to set Cloudflare DNS: Access denied - Run as
                    // Administrator".
                    return DNSOperationResult.CreateError($"Failed to set Cloudflare DNS: {lastError}");
                }
            }
            catch (Exception ex)
            {
                // Covers failures outside the per-adapter loop and keeps the exception in the
                // result.
                return DNSOperationResult.CreateError("Error accessing network settings", ex);
            }
        }

        /// <summary>
        /// Follows SetCloudflareDNS step for step, with the same any-adapter success rule; only the
        /// argument and the messages differ.
        /// </summary>
        public static DNSOperationResult SetAutomaticDNS()
        {
            try
            {
                var adapters = GetActiveNetworkAdapters();

                if (!adapters.Any())
                {
                    return DNSOperationResult.CreateError("No active network adapters found");
                }

                bool success = false;
                string lastError = "";

                foreach (var adapter in adapters)
                {
                    try
                    {
                        // Passing a null server list sets it to Automatic/DHCP
                        object result = adapter.InvokeMethod("SetDNSServerSearchOrder", new object[] { null });
                        uint returnValue = (uint)result;

                        if (returnValue == 0 || returnValue == 1)
                        {
                            success = true;
                        }
                        else
                        {
                            lastError = GetErrorMessage(returnValue);
                        }
                    }
                    catch (Exception ex)
                    {
                        lastError = ex.Message;
                    }
                }

                if (success)
                {
                    return DNSOperationResult.CreateSuccess("DNS switched to Automatic successfully");
                }
                else
                {
                    return DNSOperationResult.CreateError($"Failed to set Automatic DNS: {lastError}");
                }
            }
            catch (Exception ex)
            {
                return DNSOperationResult.CreateError("Error accessing network settings", ex);
            }
        }

        /// <summary>
        /// Task.Run moves the blocking WMI calls off the caller's thread. The result matches the
        /// synchronous method it wraps.
        /// </summary>
        public static async Task<DNSOperationResult> ToggleDNSAsync()
        {
            return await Task.Run(() => ToggleDNS());
        }

        public static async Task<DNSOperationResult> SetCloudflareDNSAsync()
        {
            return await Task.Run(() => SetCloudflareDNS());
        }

        public static async Task<DNSOperationResult> SetAutomaticDNSAsync()
        {
            return await Task.Run(() => SetAutomaticDNS());
        }

        /// <summary>
        /// Checks no permission directly. It returns true when the IP-enabled adapter query yields
        /// at least one result, with no virtual-adapter filter, and false on an empty result or any
        /// exception.
        /// </summary>
        public static bool HasRequiredPermissions()
        {
            try
            {
                using (var searcher = new ManagementObjectSearcher(
                    "SELECT * FROM Win32_NetworkAdapterConfiguration WHERE IPEnabled = True"))
                {
                    var results = searcher.Get();
                    return results.Count > 0;
                }
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Produces one line per filtered adapter, either "Description: a, b" or "Description:
        /// Automatic (DHCP)". If reading fails, an error line is appended after the lines already
        /// collected.
        /// </summary>
        public static List<string> GetDetailedDNSInfo()
        {
            var info = new List<string>();

            try
            {
                var adapters = GetActiveNetworkAdapters();

                foreach (var adapter in adapters)
                {
                    string description = adapter["Description"]?.ToString() ?? "Unknown Adapter";
                    // The as-cast yields null when the property is null or not a string array,
                    // which falls through to the Automatic line.
                    var dnsServers = adapter["DNSServerSearchOrder"] as string[];

                    if (dnsServers?.Length > 0)
                    {
                        info.Add($"{description}: {string.Join(", ", dnsServers)}");
                    }
                    else
                    {
                        info.Add($"{description}: Automatic (DHCP)");
                    }
                }
            }
            catch (Exception ex)
            {
                info.Add($"Error retrieving DNS info: {ex.Message}");
            }

            return info;
        }

        /// <summary>
        /// Returns the live configuration objects, because the set methods invoke methods on them.
        /// A query exception is swallowed, and the adapters collected before it are returned.
        /// </summary>
        private static List<ManagementObject> GetActiveNetworkAdapters()
        {
            var adapters = new List<ManagementObject>();

            try
            {
                using (var searcher = new ManagementObjectSearcher(
                    "SELECT * FROM Win32_NetworkAdapterConfiguration WHERE IPEnabled = True"))
                {
                    foreach (ManagementObject adapter in searcher.Get())
                    {
                        // A missing Description becomes an empty string, which IsVirtualAdapter
                        // treats as virtual, so that adapter is skipped.
                        string? description = adapter["Description"]?.ToString() ?? "";

                        if (!IsVirtualAdapter(description))
                        {
                            adapters.Add(adapter);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return adapters;
        }

        private static bool IsAdapterUsingCloudflare(ManagementObject adapter)
        {
            try
            {
                var dnsServers = adapter["DNSServerSearchOrder"] as string[] ?? Array.Empty<string>();
                // Only position 0 is compared, so an adapter that lists CLOUDFLARE_PRIMARY second
                // is not counted.
                return dnsServers?.Length >= 1 && dnsServers[0] == CLOUDFLARE_PRIMARY;
            }
            catch
            {
                return false;
            }
        }

        private static bool IsVirtualAdapter(string description)
        {
            if (string.IsNullOrEmpty(description))
                return true;

            // A keyword anywhere in the description, in any letter case, excludes the adapter. For
            // example, "Hyper-V Virtual Ethernet Adapter" matches both "Hyper-V" and "Virtual".
            return new[]
            {
                "Loopback", "Virtual", "VMware", "VirtualBox", "Hyper-V", "TAP", "VPN", "Tunnel"
            }.Any(keyword => description.Contains(keyword, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Turns a WMI return code into the text used in error results. An unlisted code, such as
        /// 66, becomes "Error code: 66".
        /// </summary>
        private static string GetErrorMessage(uint errorCode)
        {
            return errorCode switch
            {
                0 => "Success",
                1 => "Success (restart required)",
                64 => "Method not supported",
                65 => "Unknown failure",
                68 => "Invalid parameter",
                70 => "Invalid IP address",
                84 => "IP not enabled on adapter",
                91 => "Access denied - Run as Administrator",
                92 => "Out of memory",
                97 => "Interface not configurable",
                100 => "DHCP not enabled on adapter",
                _ => $"Error code: {errorCode}"
            };
        }

        /// <summary>
        /// Returned by the set and toggle methods instead of throwing. Both factories set Message,
        /// and only CreateError can carry an Exception.
        /// </summary>
        public class DNSOperationResult
        {
            public bool Success { get; set; }
            public string Message { get; set; }
            public Exception Exception { get; set; }

            public static DNSOperationResult CreateSuccess(string message = "Operation completed successfully")
            {
                return new DNSOperationResult { Success = true, Message = message };
            }

            public static DNSOperationResult CreateError(string message, Exception ex = null)
            {
                return new DNSOperationResult { Success = false, Message = message, Exception = ex };
            }
        }
    }
}
