/*
 * Runs the app's shell navigation and handles taps on its menu items. The tapped item's string
 * parameter picks the action. Plain routes are navigated to. Support and FAQ items open a URL from
 * the cached user info. Log items compress logs and, for upload, send them through a presigned
 * URL. Any remaining item is treated as logout, which clears the local database, storage and
 * session only after the server call succeeds and the internet is reachable. After navigation the
 * view model recolours the menu from the shell's current location.
 */
using CommunityToolkit.Maui.Views;
using System.Threading.Tasks;
using LantaVia.ApiService.NetworkModels;
using LantaVia.ApiService.NetworkServices;
using LantaVia.Config;
using LantaVia.Extenstions;
using LantaVia.Factory;
using LantaVia.Popups;
using LantaVia.Storage;
using LantaVia.Utils;
using LantaVia.ViewModels;
using LantaVia.Views.CorePages.CourseDetails;

namespace LantaVia;

public partial class AppShell : Shell
{
    private NavigationViewModel viewModel;
    private LoginAndAuthService service;
    private UserLogApiService userLogApiService;
    private DatabaseFactory db;
    private ISmallDataStorage smallStore;
    private LogFileCompressor logFileCompressor;
    private IUserInfoContainer userInfoContainer;
    private LoadingPopup pleaseWaitDialog;



    /// <summary>
    /// Dependencies arrive through the constructor and are kept in fields for the tap and logout
    /// handlers.
    /// </summary>
    public AppShell(NavigationViewModel viewModel, 
        LoginAndAuthService service, 
        DatabaseFactory db, 
        ISmallDataStorage store,
        LogFileCompressor logFileCompressor,
        IUserInfoContainer userInfoContainer,
        UserLogApiService userLogApiService)
    {
        InitializeComponent();
        // The CourseDetails page is registered as a named route so that later GoToAsync calls
        // using that name can find it.
        Routing.RegisterRoute(nameof(CourseDetails), typeof(CourseDetails));
        this.viewModel = viewModel;
        this.service = service;
        this.smallStore = store;
        this.db = db;
        this.logFileCompressor = logFileCompressor;
        this.userLogApiService = userLogApiService;
        this.userInfoContainer = userInfoContainer;
        // Menu bindings in the XAML read from this view model.
        BindingContext = viewModel;
        // A single popup instance is created here and reused by every upload, which shows it and
        // closes it again.
        pleaseWaitDialog = new LoadingPopup();
    }

    /// <summary>
    /// Expects TappedEventArgs, so the cast throws for any other event args. Keywords are matched
    /// with Contains, so a route like "//Faq" fails the first test and lands in the Faq branch. The
    /// final else is reached only when the route contains "Logout" and none of the other keywords.
    /// </summary>
    public async void OnNavigationItemClicked(object serder, EventArgs e)
    {
        var tapGestureEvent = (TappedEventArgs)e;
        if(tapGestureEvent.Parameter  is string route)
        {
            if (route != null && !route.Contains("Logout") && !route.Contains("CustomerSupport") &&
                !route.Contains("Faq") && !route.Contains("DownloadLogs") && !route.Contains("UploadLogs"))
            {
                await Shell.Current.GoToAsync(route);
            }
            else if(route != null && route.Contains("CustomerSupport"))
            {
                // Each external action checks reachability first and stops with a warning when the
                // internet is unreachable.
                var isInternetReachable = await Connectivity.Current.IsInternetReachableQuickCascadingAsync(true);

                if (!isInternetReachable)
                {
                    await Shell.Current.CurrentPage.DisplayAlert("Warning", "Check your Internet connection", "OK");
                    return;
                }
                // Support and FAQ read the in-memory user info, while the log branches below read
                // it from the database.
                UserInfo? userInfo = userInfoContainer.getUserInfo();
                if(userInfo?.personal_info?.support_url != null)
                {
                    await Browser.Default.OpenAsync($"{userInfo?.personal_info?.support_url}");
                }
                else
                {
                    await Shell.Current.CurrentPage.DisplayAlert("Currently Unavailable", "Please contact: +91-5550000000", "OK");

                }

            }
            else if (route != null && route.Contains("Faq"))
            {
                var isInternetReachable = await Connectivity.Current.IsInternetReachableQuickCascadingAsync(true);

                if (!isInternetReachable)
                {
                    await Shell.Current.CurrentPage.DisplayAlert("Warning", "Check your Internet connection", "OK");
                    return;
                }
                UserInfo? userInfo = userInfoContainer.getUserInfo();
                if(userInfo != null && userInfo.personal_info?.faq_url != null)
                {
                   await Browser.Default.OpenAsync($"{userInfo.personal_info?.faq_url}");
                }
                else
                {
                    await Shell.Current.CurrentPage.DisplayAlert("Currently Unavailable", "Please contact: +91-5550000000", "OK");

                }
            
            }
            else if (route != null && route.Contains("DownloadLogs"))
            {
                var isInternetReachable = await Connectivity.Current.IsInternetReachableQuickCascadingAsync(true);

                if (!isInternetReachable)
                {
                    await Shell.Current.CurrentPage.DisplayAlert("Warning", "Check your Internet connection", "OK");
                    return;
                }
                try
                {
                // The user's mobile number labels the compressed logs, and "Default" is used when
                // no user or number is stored.
                var dbInstance = await db.GetDatabaseInstance();
                UserInfo? userInfo = await dbInstance.GetUserInfoAsync();

                // When no compressor was injected, this branch does nothing and shows no message.
                if (logFileCompressor != null)
                {
                
                   await logFileCompressor.CompressAndSaveLatestLogs(userInfo?.personal_info?.mobile ?? "Default");
                }
                }
                catch (Exception ex)
                {
                    await Shell.Current.CurrentPage.DisplayAlert("Error", ex.Message, "OK");
                }
            }
            else if (route != null && route.Contains("UploadLogs"))
            {
                var isInternetReachable = await Connectivity.Current.IsInternetReachableQuickCascadingAsync(true);

                if (!isInternetReachable)
                {
                    await Shell.Current.CurrentPage.DisplayAlert("Warning", "Check your Internet connection", "OK");
                    return;
                }
                try
                {
                    var dbInstance = await db.GetDatabaseInstance();
                    UserInfo? userInfo = await dbInstance.GetUserInfoAsync();

                    if (logFileCompressor != null)
                    {
                        // The popup stays up during compression, the presigned URL request and the
                        // upload. It is closed after the outcome alert or in the catch.
                        Shell.Current.CurrentPage.ShowPopup(pleaseWaitDialog);
                        var path = await logFileCompressor.CompressAndSaveLatestLogsAndReturnPath(userInfo?.personal_info?.mobile ?? "Default");

                        //Calling Presigned URL for uploading
                        var presignedUrl = await userLogApiService.GetFileUploadPresignedUrl();

                        // Uploading needs a response, its Data and a Success status. Otherwise the
                        // response message is shown, and it may be null when the response itself
                        // is null.
                        if (presignedUrl !=null && presignedUrl.Data != null && presignedUrl.Status == ApiService.NetworkModels.Status.Success)
                        {
                            var uploadStatus = await userLogApiService.UploadLogFiles(path, presignedUrl.Data.Url);
                            if (uploadStatus.Status == ApiService.NetworkModels.Status.Success)
                            {
                                await Shell.Current.CurrentPage.DisplayAlert("Information", "Upload file successful", "OK");
                                // The last-sent time is stored only after a successful upload, so
                                // failed attempts leave the previous value.
                                await smallStore.storeLastLogSent(DateTime.Now);
                            }
                            else
                            {
                                await Shell.Current.CurrentPage.DisplayAlert("Information", uploadStatus.Message, "OK");
                            }
                        }
                        else
                        {
                            await Shell.Current.CurrentPage.DisplayAlert("Error", presignedUrl?.Message, "OK");
                        }
                        pleaseWaitDialog?.Close();
                    }
                }
                catch (Exception ex)
                {
                    // Closing here keeps the popup from staying on screen when any step above
                    // throws.
                    pleaseWaitDialog?.Close();
                    await Shell.Current.CurrentPage.DisplayAlert("Error", ex.Message, "OK");

                }
               
            }
            else
            {
                // Returns true for "Yes, Logout", and only that answer proceeds.
                var confirmation = await Shell.Current.CurrentPage.DisplayAlert("Confirmation?", "Are you sure you want to logout?", "Yes, Logout", "No, Stay Logged in");

                if (confirmation)
                {
                    await Logout();
                }
            }
        }
    }

    /// <summary>
    /// Calls the server logout first, so local data is cleared only after the server reports
    /// Success.
    /// </summary>
    public  async Task Logout()
    {
        var dbInstance = await db.GetDatabaseInstance();
        var response = await service.Logout();
        if (response.Status == ApiService.NetworkModels.Status.Success)
        {
            try
            {
                // When the network is unreachable, local state is kept and no navigation happens,
                // even though the server already succeeded.
                var isNetworkAvailable = await Connectivity.Current.IsInternetReachableQuickCascadingAsync(true);
                if (isNetworkAvailable)
                {
                    // Order matters: user info is deleted through dbInstance before DeleteInstance
                    // drops the factory's instance. The absolute "//MainPage" route then replaces
                    // the navigation stack.
                    GenericUtils.CloseChildProcesses();
                    await dbInstance.DeleteUserInfoAsync();
                    smallStore?.ClearStorage();
                    db.DeleteInstance();
                    await Shell.Current.GoToAsync("//MainPage");
                }
                }
                catch (Exception ex)
                {
                    // Failures during local cleanup are only written to the console, and the user
                    // stays on the current page.
                    Console.WriteLine(ex.Message);
                }
        }
        else
        {
            // ShouldMaskError decides which server messages are hidden, and masked ones produce no
            // alert.
            if (!response.Message.ShouldMaskError())
            {
                await Shell.Current.CurrentPage.DisplayAlert("Warning", response.Message, "OK");
            }
        }
    }

    /// <summary>
    /// Both this hook and OnNavigated recolour the menu, so the highlight follows the location when
    /// leaving as well as after arriving.
    /// </summary>
    protected override void OnNavigatedFrom(NavigatedFromEventArgs args)
    {
        RemoveExtraOptions();
        base.OnNavigatedFrom(args);
    }

    public void RemoveExtraOptions()
    {
        // The raw location string, such as an absolute route, is what the view model matches
        // against menu items.
        var location = Shell.Current.CurrentState.Location;
        var selectedItemValue = location.OriginalString;
        viewModel.changeSelectedItemColors(selectedItemValue, userInfoContainer);
    }

    /// <summary>
    /// Runs after the base handler, so CurrentState already holds the new location when the colours
    /// are updated.
    /// </summary>
    protected override void OnNavigated(ShellNavigatedEventArgs args)
    {
        base.OnNavigated(args);
        RemoveExtraOptions();
    }
}
