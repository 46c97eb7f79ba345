// Stand-in for Microsoft.Win32.Registry (Windows only). Answers the one key the app reads,
// HKLM\SOFTWARE\Microsoft\Windows NT\CurrentVersion (ProductName, DisplayVersion), from this
// machine's /etc/os-release; any other key or value gives the caller's default.
namespace Microsoft.Win32;

public static class Registry
{
    private const string CurrentVersionKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion";

    public static object? GetValue(string keyName, string? valueName, object? defaultValue)
    {
        if (!string.Equals(keyName, CurrentVersionKey, StringComparison.OrdinalIgnoreCase))
            return null;
        var release = ReadOsRelease();
        var key = valueName switch
        {
            "ProductName" => "NAME",
            "DisplayVersion" => "VERSION_ID",
            _ => null,
        };
        return key != null && release.TryGetValue(key, out var value) ? value : defaultValue;
    }

    private static Dictionary<string, string> ReadOsRelease()
    {
        var values = new Dictionary<string, string>();
        if (!File.Exists("/etc/os-release"))
            return values;
        foreach (var line in File.ReadAllLines("/etc/os-release"))
        {
            var at = line.IndexOf('=');
            if (at > 0)
                values[line[..at]] = line[(at + 1)..].Trim('"');
        }
        return values;
    }
}
