// MAUI Essentials for the headless host (on plain net10.0 every Essentials member throws until a
// platform supplies it). App data lives in LANTAVIA_APPDATA, else ~/.local/share/LantaVia;
// SecureStorage and Preferences are JSON files there; Connectivity reads this machine's network
// interfaces; Browser prints what it is asked to open; FilePicker takes
// the next queued answer as the file picked.
using System.Net.NetworkInformation;
using System.Reflection;
using System.Text.Json;

namespace HeadlessHost;

internal static class Essentials
{
    public static string AppData
    {
        get
        {
            var path = Environment.GetEnvironmentVariable("LANTAVIA_APPDATA");
            if (string.IsNullOrEmpty(path))
                path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "LantaVia");
            Directory.CreateDirectory(path);
            return path;
        }
    }

    public static void Install()
    {
        Set(typeof(FileSystem), "SetCurrent", new HostFileSystem());
        Set(typeof(SecureStorage), "SetDefault", new HostSecureStorage());
        Set(typeof(Preferences), "SetDefault", new HostPreferences());
        Set(typeof(Connectivity), "SetCurrent", new HostConnectivity());
        Set(typeof(Browser), "SetDefault", new HostBrowser());
        Set(typeof(AppInfo), "SetCurrent", new HostAppInfo());
        Set(typeof(FilePicker), "SetDefault", new HostFilePicker());
    }

    /// <summary>The facades have no public setter; the platform sets them through these internal methods.</summary>
    private static void Set(Type facade, string method, object implementation) =>
        facade.GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic)!.Invoke(null, [implementation]);

    public static void Record(string what) => Host.Print($"opened: {what}");
}

internal sealed class HostFileSystem : IFileSystem
{
    public string CacheDirectory => Directory.CreateDirectory(Path.Combine(Essentials.AppData, "cache")).FullName;

    public string AppDataDirectory => Essentials.AppData;

    public Task<Stream> OpenAppPackageFileAsync(string filename) =>
        Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, filename)));

    public Task<bool> AppPackageFileExistsAsync(string filename) =>
        Task.FromResult(File.Exists(Path.Combine(AppContext.BaseDirectory, filename)));
}

/// <summary>A JSON file of string values, rewritten on every change.</summary>
internal class JsonStore(string fileName)
{
    private readonly object gate = new();

    private string FilePath => Path.Combine(Essentials.AppData, fileName);

    protected Dictionary<string, string> Load()
    {
        lock (gate)
            return File.Exists(FilePath)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) ?? new()
                : new();
    }

    protected void Change(Action<Dictionary<string, string>> change)
    {
        lock (gate)
        {
            var values = Load();
            change(values);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
        }
    }
}

internal sealed class HostSecureStorage() : JsonStore("securestorage.json"), ISecureStorage
{
    /// <summary>
    /// Values sit as plain text in securestorage.json in the app data folder, whereas MAUI's
    /// SecureStorage keeps them encrypted by the platform.
    /// </summary>
    public Task<string?> GetAsync(string key) => Task.FromResult(Load().GetValueOrDefault(key));

    public Task SetAsync(string key, string value)
    {
        Change(values => values[key] = value);
        return Task.CompletedTask;
    }

    public bool Remove(string key)
    {
        var removed = false;
        Change(values => removed = values.Remove(key));
        return removed;
    }

    public void RemoveAll() => Change(values => values.Clear());
}

internal sealed class HostPreferences() : JsonStore("preferences.json"), IPreferences
{
    private static string Key(string key, string? sharedName) => sharedName == null ? key : sharedName + "/" + key;

    public bool ContainsKey(string key, string? sharedName = null) => Load().ContainsKey(Key(key, sharedName));

    public void Remove(string key, string? sharedName = null) => Change(values => values.Remove(Key(key, sharedName)));

    public void Clear(string? sharedName = null) =>
        Change(values =>
        {
            foreach (var key in values.Keys.Where(k => sharedName == null ? !k.Contains('/') : k.StartsWith(sharedName + "/")).ToList())
                values.Remove(key);
        });

    public void Set<T>(string key, T value, string? sharedName = null) =>
        Change(values => values[Key(key, sharedName)] = JsonSerializer.Serialize(value));

    public T Get<T>(string key, T defaultValue, string? sharedName = null) =>
        Load().TryGetValue(Key(key, sharedName), out var json) ? JsonSerializer.Deserialize<T>(json)! : defaultValue;
}

internal sealed class HostConnectivity : IConnectivity
{
    private static IEnumerable<NetworkInterface> Up() => NetworkInterface.GetAllNetworkInterfaces()
        .Where(i => i.OperationalStatus is OperationalStatus.Up or OperationalStatus.Unknown && i.NetworkInterfaceType != NetworkInterfaceType.Loopback);

    public IEnumerable<ConnectionProfile> ConnectionProfiles => Up().Select(i => i.NetworkInterfaceType switch
    {
        NetworkInterfaceType.Wireless80211 => ConnectionProfile.WiFi,
        NetworkInterfaceType.Ethernet or NetworkInterfaceType.GigabitEthernet => ConnectionProfile.Ethernet,
        _ => ConnectionProfile.Unknown,
    }).Distinct().ToList();

    /// <summary>
    /// Reports Internet whenever any non-loopback interface is up or unknown, without checking that
    /// the internet can be reached, unlike MAUI, which asks the platform for the connection level.
    /// </summary>
    public NetworkAccess NetworkAccess => Up().Any() ? NetworkAccess.Internet : NetworkAccess.None;

    /// <summary>
    /// Never raised here, so subscribers hear of no network change, unlike MAUI's
    /// ConnectivityChanged.
    /// </summary>
    public event EventHandler<ConnectivityChangedEventArgs>? ConnectivityChanged;
}

internal sealed class HostBrowser : IBrowser
{
    public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options)
    {
        // Only prints the address and reports success, unlike MAUI, which launches a browser.
        Essentials.Record(uri.ToString());
        return Task.FromResult(true);
    }
}

internal sealed class HostAppInfo : IAppInfo
{
    private static Assembly App => Assembly.GetEntryAssembly() ?? typeof(HostAppInfo).Assembly;

    public string PackageName => App.GetName().Name ?? "";
    public string Name => PackageName;
    public string VersionString => Environment.GetEnvironmentVariable("LANTAVIA_APP_VERSION") ?? App.GetName().Version?.ToString(3) ?? "1.0.0";
    public Version Version => Version.TryParse(VersionString, out var v) ? v : new Version(1, 0);
    public string BuildString => Version.Build.ToString();
    /// <summary>
    /// Fixed to Light, unlike MAUI, which reads the system's theme.
    /// </summary>
    public AppTheme RequestedTheme => AppTheme.Light;
    public AppPackagingModel PackagingModel => AppPackagingModel.Unpackaged;
    public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;

    /// <summary>
    /// Prints a line instead of opening the app's settings page as MAUI does.
    /// </summary>
    public void ShowSettingsUI() => Essentials.Record("settings");
}

internal sealed class HostFilePicker : IFilePicker
{
    public Task<FileResult?> PickAsync(PickOptions? options = null)
    {
        var answer = Host.TakeAnswer();
        Host.Print($"file picker: {answer ?? "cancelled"}");
        return Task.FromResult(string.IsNullOrEmpty(answer) ? null : new FileResult(answer));
    }

    public async Task<IEnumerable<FileResult?>> PickMultipleAsync(PickOptions? options = null) =>
        [await PickAsync(options)];
}
