// Stand-in for the WinUI application model: Application.Start runs the app, and
// MauiWinUIApplication (what a MAUI app's WinUI App derives from) builds the MAUI app and hands it
// to the headless host when launched.
namespace Microsoft.UI.Xaml
{
    public sealed class ApplicationInitializationCallbackParams
    {
    }

    public sealed class LaunchActivatedEventArgs
    {
        public string Arguments { get; init; } = "";
    }

    public class Application
    {
        public static Application? Current { get; private set; }

        protected Application()
        {
            Current = this;
        }

        /// <summary>
        /// Runs the application on this thread: the callback creates the App, which is then
        /// launched; returns when the app quits or its window closes.
        /// </summary>
        public static void Start(Action<ApplicationInitializationCallbackParams> callback) =>
            HeadlessHost.Host.Run(() =>
            {
                callback(new ApplicationInitializationCallbackParams());
                Current?.OnLaunched(new LaunchActivatedEventArgs { Arguments = string.Join(" ", Environment.GetCommandLineArgs().Skip(1)) });
            });

        protected virtual void OnLaunched(LaunchActivatedEventArgs args)
        {
        }
    }
}

namespace Microsoft.Maui
{
    public abstract class MauiWinUIApplication : Microsoft.UI.Xaml.Application
    {
        protected abstract MauiApp CreateMauiApp();

        public IServiceProvider Services { get; private set; } = null!;

        public IApplication Application { get; private set; } = null!;

        /// <summary>
        /// What the WinUI compiler generates for App.xaml: loads its resources. App.xaml declares
        /// none beyond the MAUI defaults, so there is nothing to load here.
        /// </summary>
        protected void InitializeComponent()
        {
        }

        protected override void OnLaunched(Microsoft.UI.Xaml.LaunchActivatedEventArgs args)
        {
            var mauiApp = CreateMauiApp();
            Services = mauiApp.Services;
            Application = Services.GetRequiredService<IApplication>();
            HeadlessHost.Host.Launch(mauiApp, Application);
        }
    }
}
