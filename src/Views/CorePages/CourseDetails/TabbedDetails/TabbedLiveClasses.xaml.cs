/*
 * Launches a live class chosen in this tab. The constructor pulls its dependencies from the app's
 * service provider and throws if that provider is unavailable. The click handler drops clicks
 * whose argument is not a LiveClass, clicks with no user info, and clicks within two seconds of
 * the previous one. It then starts a background task that reads the stored token and user info and
 * passes the class id and the user's id, mobile and name to a new LiveClassLauncher. Failures in
 * that task are logged rather than passed to the caller.
 */
using LantaVia.ApiService.NetworkModels;
using LantaVia.Utils;
using LantaVia.CustomViews;
using LantaVia.Storage;
using LantaVia.ViewModels;    
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using LantaVia;

namespace LantaVia.Views.CorePages.CourseDetails.TabbedDetails;

public partial class TabbedLiveClasses : ContentView
{
    LiveClassesViewModel viewModel;
    ISmallDataStorage storage;
    ILogger<TabbedLiveClasses> logger;
    public IUserInfoContainer containerUserInfo;
    private UniqueIdHelper uniqueIdHelper;
    private Task? liveClassLaunchTask;
    private ServerLogger serverLogger;
    
    public event EventHandler? LoadLiveClassData;

    private long clickedLastLiveClasses = 0;

	public TabbedLiveClasses()
	{
		InitializeComponent();
        var services = Application.Current?.Handler?.MauiContext?.Services;
        if (services == null)
        {
            throw new InvalidOperationException("MauiContext services are not available.");
        }
        this.viewModel = services.GetRequiredService<LiveClassesViewModel>();
        this.storage = services.GetRequiredService<ISmallDataStorage>();
        this.logger = services.GetRequiredService<ILogger<TabbedLiveClasses>>();
        this.containerUserInfo = services.GetRequiredService<IUserInfoContainer>();
        this.uniqueIdHelper = services.GetRequiredService<UniqueIdHelper>();
        this.serverLogger = services.GetRequiredService<ServerLogger>();
    }

    private void OnAttendLiveClassButtonClicked(object? sender, object e)
    {
        // Prevent rapid clicking by checking time since last click
        long currentTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        // Times are whole Unix seconds, so after an accepted click at 100, a click at 102 is
        // rejected and one at 103 passes. Rejected clicks also store their time, so clicking at
        // 102 and then at 103 rejects both.
        if (e is not LiveClass liveClasses || containerUserInfo.getUserInfo() == null || currentTime - clickedLastLiveClasses <= 2) // Minimum 2 seconds between clicks
        {
            clickedLastLiveClasses = currentTime; // Update the last click time
            return;
        }

        clickedLastLiveClasses = currentTime; // Update the last click time
        // The task is not awaited, so the handler returns at once. A null token or null user info
        // ends the task without any message.
        _ = Task.Run(async () =>
        {
            try
            {
                string? token = await storage.GetToken();
                if(token == null)
                {
                    return;
                }

                UserInfo? userInfo = containerUserInfo.getUserInfo();

                if(userInfo == null)
                {
                    return;
                }
                if(userInfo?.personal_info != null)
                {
                    LiveClassLauncher launcher = new LiveClassLauncher(serverLogger,logger, storage, uniqueIdHelper);
                    // Missing personal_info fields are passed as empty strings.
                    await launcher.LaunchLiveClass(liveClasses.Id, token, "YOUR_LIVE_CLASS_APP_ID", userInfo?.personal_info?.id ?? "", userInfo?.personal_info?.mobile ?? "", userInfo?.personal_info?.name ?? "");
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error while launching liveClass");
            }
        });
    }
}
