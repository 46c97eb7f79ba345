/*
 * Shows a page of live classes and starts the class a user picks. Each time the page appears it
 * asks the view model to reload the list. A click handler drops attend clicks that come too close
 * together, measured in whole seconds. For an accepted click, a background task reads the stored
 * token and the user's personal info, hands them to a new LiveClassLauncher, and logs any
 * exception.
 */
using Microsoft.Extensions.Logging;
using LantaVia.ApiService.NetworkModels;
using LantaVia.Storage;
using LantaVia.Utils;
using LantaVia.ViewModels;
 

namespace LantaVia.Views.CorePages;

public partial class LiveClasses : ContentPage
{
    /// <summary>
    /// Also set as BindingContext, so the page's bindings read the same instance that OnAppearing
    /// refreshes.
    /// </summary>
    LiveClassesViewModel viewModel;
    ISmallDataStorage storage;

    private readonly ILogger<LiveClasses> logger;
   
    private ServerLogger serverLogger;

    public required IUserInfoContainer containerUserInfo;
    private Task? liveClassLaunchTask;
    private UniqueIdHelper uniqueIdHelper;
    public LiveClasses(LiveClassesViewModel viewModel,
        IUserInfoContainer userInfo,
        ISmallDataStorage storage,
        ILogger<LiveClasses> logger, 
        UniqueIdHelper uniqueIdHelper, ServerLogger serverLogger)
    {

        InitializeComponent();
        this.BindingContext = viewModel;
        this.viewModel = viewModel;
        this.containerUserInfo = userInfo;
        this.storage = storage;
        this.logger = logger;
        this.uniqueIdHelper = uniqueIdHelper;
        this.serverLogger = serverLogger;   
    }

    protected async override void OnAppearing()
    {
        base.OnAppearing();
        // Runs on every appearance, so returning to the page reloads the list.
        viewModel.getLiveClasses();
    }
      
    protected override void OnNavigatedTo(NavigatedToEventArgs args)
    {  
        // Turns the flyout menu back on whenever this page is reached.
        Shell.Current.FlyoutBehavior = FlyoutBehavior.Flyout;
        base.OnNavigatedTo(args);
    }

    /// <summary>
    /// Unix seconds of the last attend click, whether or not it launched; zero lets the first click
    /// pass.
    /// </summary>
    private long clickedLastLiveClasses = 0;
  
    private void OnAttendLiveClassButtonClicked(object sender, object itemModel)
    {  
        
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();   
        if (itemModel is LiveClass clickedItem && containerUserInfo.getUserInfo() != null)
        {
            // Example: a last click at 100 and a click at 102 give 2, which is not greater than 2.
            // That click is ignored but moves the mark to 102, so a click at 103 also fails.
            if ((now - clickedLastLiveClasses) > 2)
            {
                clickedLastLiveClasses = now;
                // Runs off the UI thread and is not awaited, so failures reach only the catch
                // below.
                Task.Run(async () =>
                {
                    try
                    {
                        var usertoken = await storage.GetToken();
                        if (usertoken != null)
                        {
                            var userinfo = containerUserInfo.getUserInfo();

                            if (userinfo != null)
                            {
                                // A launch needs personal info; its id, mobile or name fall back
                                // to empty strings when null.
                                if (userinfo.personal_info != null)
                                {
                                    LiveClassLauncher liveClassLauncher = new LiveClassLauncher(serverLogger,logger ,storage, uniqueIdHelper);
                                    await liveClassLauncher.LaunchLiveClass(clickedItem.Id, usertoken, "YOUR_ORGANIZATION_ID", userinfo?.personal_info?.id ?? "", userinfo?.personal_info?.mobile ?? "", userinfo?.personal_info?.name ?? "");
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        logger.LogError(ex, "Error while launching liveClass");
                    }

                });
            }
            else
            {
                clickedLastLiveClasses = now;
            }
        }
        else
        {
            // Items that are not a LiveClass, or clicks with no user info, still reset the click
            // time.
            clickedLastLiveClasses = now;
        }
    }
}
