// Stand-in for System.Management (WMI; the served package only throws PlatformNotSupported off
// Windows). Answers the WQL queries the app makes from this machine's facts:
//   Win32_NetworkAdapterConfiguration  the up, non-loopback interfaces in /sys/class/net; their
//       DNSServerSearchOrder is /etc/resolv.conf's nameservers unless SetDNSServerSearchOrder set a
//       list, which is kept in a state file (WMI_STANDIN_STATE, default under the temp folder)
//       instead of changing the machine;
//   Win32_ComputerSystem: TotalPhysicalMemory from /proc/meminfo, Manufacturer and Model from
//       /sys/class/dmi/id/sys_vendor and product_name where present (nothing otherwise);
//   Win32_PhysicalMemory (Capacity) from /proc/meminfo;
//   Win32_BaseBoard (SerialNumber) from the board serial or /etc/machine-id;
//   Win32_Processor (ProcessorId, Name, NumberOfCores, NumberOfLogicalProcessors) from /proc/cpuinfo;
//   Win32_OperatingSystem from /etc/os-release;
//   MSNdis_80211_ReceivedSignalStrength from /proc/net/wireless.
// Any other class answers with no objects.
using System.Collections;
using System.Text.RegularExpressions;

namespace System.Management;

public class ManagementBaseObject
{
    protected readonly Dictionary<string, object?> Properties;

    internal ManagementBaseObject(Dictionary<string, object?> properties)
    {
        Properties = properties;
    }

    /// <summary>
    /// A property the row lacks gives null here, unlike System.Management, which throws a
    /// ManagementException for a name the class does not have.
    /// </summary>
    public object? this[string propertyName] => Properties.TryGetValue(propertyName, out var value) ? value : null;
}

public class ManagementObject : ManagementBaseObject
{
    private readonly string className;

    internal ManagementObject(string className, Dictionary<string, object?> properties) : base(properties)
    {
        this.className = className;
    }

    /// <summary>Only Win32_NetworkAdapterConfiguration.SetDNSServerSearchOrder is served; it returns 0 (done).</summary>
    public object InvokeMethod(string methodName, object?[]? args)
    {
        if (className != "Win32_NetworkAdapterConfiguration" || methodName != "SetDNSServerSearchOrder")
            return 64u; // method not supported
        var servers = args is { Length: > 0 } ? args[0] as string[] : null;
        var adapter = (string)Properties["SettingID"]!;
        var state = Machine.ReadDnsState();
        if (servers == null || servers.Length == 0)
            state.Remove(adapter);
        else
            state[adapter] = string.Join(",", servers);
        Machine.WriteDnsState(state);
        Properties["DNSServerSearchOrder"] = Machine.DnsServers(adapter);
        return 0u;
    }
}

public class ManagementObjectCollection : IEnumerable<ManagementBaseObject>, IDisposable
{
    private readonly List<ManagementBaseObject> items;

    internal ManagementObjectCollection(List<ManagementBaseObject> items)
    {
        this.items = items;
    }

    public int Count => items.Count;

    public IEnumerator<ManagementBaseObject> GetEnumerator() => items.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    public void Dispose()
    {
    }
}

public class ManagementObjectSearcher : IDisposable
{
    private readonly string query;

    public ManagementObjectSearcher(string queryString)
    {
        query = queryString;
    }

    public ManagementObjectCollection Get()
    {
        // Only the class after FROM, one LIKE test and one = True/False test are read from the
        // query; the SELECT list is ignored, so every row keeps all its properties, and other
        // WHERE terms are not applied, unlike WMI.
        var match = Regex.Match(query, @"FROM\s+(\w+)(?:\s+WHERE\s+(.*))?$", RegexOptions.IgnoreCase);
        var className = match.Groups[1].Value;
        var rows = Machine.Query(className);
        var where = match.Groups[2].Value;
        var like = Regex.Match(where, @"(\w+)\s+LIKE\s+'([^']*)'", RegexOptions.IgnoreCase);
        if (like.Success)
        {
            // Only % becomes a wildcard here, while WQL's _ and [ ] match literally; a doubled
            // backslash is first reduced to one, so 'eth%' becomes ^eth.*$.
            var pattern = "^" + Regex.Escape(like.Groups[2].Value.Replace("\\\\", "\\")).Replace("%", ".*") + "$";
            rows = rows.Where(r => Regex.IsMatch(r.GetValueOrDefault(like.Groups[1].Value)?.ToString() ?? "", pattern, RegexOptions.IgnoreCase)).ToList();
        }
        var equals = Regex.Match(where, @"(\w+)\s*=\s*(True|False)", RegexOptions.IgnoreCase);
        if (equals.Success)
        {
            var wanted = bool.Parse(equals.Groups[2].Value);
            rows = rows.Where(r => r.GetValueOrDefault(equals.Groups[1].Value) is bool b && b == wanted).ToList();
        }
        return new ManagementObjectCollection(rows.Select(r => (ManagementBaseObject)new ManagementObject(className, r)).ToList());
    }

    public void Dispose()
    {
    }
}

internal static class Machine
{
    private static string StateFile => Environment.GetEnvironmentVariable("WMI_STANDIN_STATE")
        ?? Path.Combine(Path.GetTempPath(), "wmi-standin", "dns-state.txt");

    public static List<Dictionary<string, object?>> Query(string className) => className switch
    {
        "Win32_NetworkAdapterConfiguration" => Adapters(),
        "Win32_ComputerSystem" => [new()
        {
            ["TotalPhysicalMemory"] = MemoryBytes(),
            ["Manufacturer"] = ReadText("/sys/class/dmi/id/sys_vendor"),
            ["Model"] = ReadText("/sys/class/dmi/id/product_name"),
        }],
        "Win32_PhysicalMemory" => [new() { ["Capacity"] = MemoryBytes() }],
        "Win32_BaseBoard" => [new() { ["SerialNumber"] = BoardSerial() }],
        "Win32_Processor" => [Processor()],
        "Win32_OperatingSystem" => [OperatingSystem()],
        "MSNdis_80211_ReceivedSignalStrength" => WirelessSignals(),
        _ => [],
    };

    private static List<Dictionary<string, object?>> Adapters()
    {
        var rows = new List<Dictionary<string, object?>>();
        if (!Directory.Exists("/sys/class/net"))
            return rows;
        foreach (var path in Directory.GetDirectories("/sys/class/net").OrderBy(p => p))
        {
            var name = Path.GetFileName(path);
            var state = ReadText(Path.Combine(path, "operstate"));
            var up = state is "up" or "unknown";
            if (name == "lo" || !up)
                continue;
            rows.Add(new()
            {
                ["Description"] = name,
                ["SettingID"] = name,
                ["IPEnabled"] = true,
                ["DNSServerSearchOrder"] = DnsServers(name),
            });
        }
        return rows;
    }

    public static string[]? DnsServers(string adapter)
    {
        if (ReadDnsState().TryGetValue(adapter, out var set))
            return set.Split(',');
        var servers = (ReadText("/etc/resolv.conf") ?? "").Split('\n')
            .Select(l => l.Trim())
            .Where(l => l.StartsWith("nameserver "))
            .Select(l => l["nameserver ".Length..].Trim())
            .ToArray();
        return servers.Length > 0 ? servers : null;
    }

    public static Dictionary<string, string> ReadDnsState()
    {
        var state = new Dictionary<string, string>();
        if (File.Exists(StateFile))
            foreach (var line in File.ReadAllLines(StateFile))
                if (line.Split('=', 2) is [var adapter, var servers])
                    state[adapter] = servers;
        return state;
    }

    public static void WriteDnsState(Dictionary<string, string> state)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(StateFile)!);
        File.WriteAllLines(StateFile, state.Select(kv => kv.Key + "=" + kv.Value));
    }

    /// <summary>
    /// Win32_PhysicalMemory gets one row holding all of MemTotal here, where WMI gives a row per
    /// module; MemTotal is in kB, so 16384 kB gives 16777216 bytes, and a missing line gives 0.
    /// </summary>
    private static ulong MemoryBytes()
    {
        var line = (ReadText("/proc/meminfo") ?? "").Split('\n').FirstOrDefault(l => l.StartsWith("MemTotal:"));
        var kb = line == null ? 0 : ulong.Parse(Regex.Match(line, @"\d+").Value);
        return kb * 1024;
    }

    private static string BoardSerial()
    {
        var serial = ReadText("/sys/class/dmi/id/board_serial");
        return string.IsNullOrWhiteSpace(serial) ? ReadText("/etc/machine-id") ?? "" : serial;
    }

    private static Dictionary<string, object?> Processor()
    {
        var info = (ReadText("/proc/cpuinfo") ?? "").Split('\n')
            .Select(l => l.Split(':', 2))
            .Where(p => p.Length == 2)
            .GroupBy(p => p[0].Trim())
            .ToDictionary(g => g.Key, g => g.First()[1].Trim());
        var name = info.GetValueOrDefault("model name") ?? info.GetValueOrDefault("CPU part") ?? "Unknown processor";
        var id = string.Join("-", new[] { "CPU implementer", "CPU variant", "CPU part", "CPU revision", "vendor_id", "cpu family", "model", "stepping" }
            .Select(info.GetValueOrDefault).Where(v => v != null));
        return new()
        {
            ["Name"] = name,
            ["ProcessorId"] = id,
            ["NumberOfCores"] = (uint)Environment.ProcessorCount,
            ["NumberOfLogicalProcessors"] = (uint)Environment.ProcessorCount,
        };
    }

    private static Dictionary<string, object?> OperatingSystem()
    {
        var release = (ReadText("/etc/os-release") ?? "").Split('\n')
            .Select(l => l.Split('=', 2)).Where(p => p.Length == 2)
            .ToDictionary(p => p[0], p => p[1].Trim('"'));
        return new()
        {
            ["Caption"] = release.GetValueOrDefault("PRETTY_NAME"),
            ["Version"] = Environment.OSVersion.Version.ToString(),
            ["BuildNumber"] = release.GetValueOrDefault("VERSION_ID"),
        };
    }

    private static List<Dictionary<string, object?>> WirelessSignals()
    {
        // /proc/net/wireless: two header lines, then "iface: status link level noise ...".
        return (ReadText("/proc/net/wireless") ?? "").Split('\n').Skip(2)
            .Select(l => l.Trim().Split((char[]?)null, StringSplitOptions.RemoveEmptyEntries))
            .Where(p => p.Length >= 4)
            .Select(p => new Dictionary<string, object?>
            {
                ["InstanceName"] = p[0].TrimEnd(':'),
                ["Ndis80211ReceivedSignalStrength"] = (int)double.Parse(p[3].TrimEnd('.')),
            }).ToList();
    }

    private static string? ReadText(string path)
    {
        try
        {
            return File.Exists(path) ? File.ReadAllText(path).Trim() : null;
        }
        catch (Exception)
        {
            return null;
        }
    }
}
