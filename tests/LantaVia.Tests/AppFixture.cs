using Microsoft.Maui.Controls;

namespace LantaVia.Tests;

/// <summary>
/// Starts the app once for the test run, as its Main does (Application.Start with WinUI's App),
/// on its own thread, with a fresh app-data folder.
/// </summary>
public sealed class AppFixture
{
    public AppFixture()
    {
        AppData = Path.Combine(Path.GetTempPath(), "lantavia-tests-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("LANTAVIA_APPDATA", AppData);
        Environment.SetEnvironmentVariable("LANTAVIA_API_URL", Environment.GetEnvironmentVariable("LANTAVIA_TEST_API_URL") ?? "http://127.0.0.1:9/");
        var thread = new Thread(() => Microsoft.UI.Xaml.Application.Start(p => new LantaVia.WinUI.App())) { IsBackground = true, Name = "UI" };
        thread.Start();
        Host.Ready.Wait(TimeSpan.FromSeconds(60));
    }

    public string AppData { get; }

    public static Task GoTo(string route) => Host.InvokeAsync(() => Shell.Current.GoToAsync(route));

    public static Task<string> Location() => Host.InvokeAsync(() => Shell.Current.CurrentState.Location.OriginalString);
}

[CollectionDefinition("app")]
public sealed class AppCollection : ICollectionFixture<AppFixture>
{
}
