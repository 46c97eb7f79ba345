/*
 * Sets up the MAUI application: it points WebView2 at a per-app data folder, builds the shell from
 * the injected services, and creates the window with a colored title bar whose text depends on a
 * client constant.
 */
using LantaVia.ApiService.NetworkServices;
using LantaVia.Constants;
using LantaVia.Factory;
using LantaVia.Storage;
using LantaVia.Utils;
using LantaVia.ViewModels;

namespace LantaVia;

public partial class App : Application
{
    private NavigationViewModel viewModel;
    private LoginAndAuthService service;
    private DatabaseFactory db;
    private ISmallDataStorage store;
    private LogFileCompressor compressor;
    private IUserInfoContainer infoContainer;
    private UserLogApiService userLogApiService;

    public App(NavigationViewModel viewModel, LoginAndAuthService service, DatabaseFactory db, ISmallDataStorage store, LogFileCompressor compressor, IUserInfoContainer infoContainer, UserLogApiService userLogApiService)
    {
        string webViewDataFolder = Path.Combine(FileSystem.AppDataDirectory, "WebView2");
        // The variable is set before InitializeComponent and before the shell is built, so
        // WebViews created after this point use this folder.
        Environment.SetEnvironmentVariable("WEBVIEW2_USER_DATA_FOLDER", webViewDataFolder);
        InitializeComponent();
        MainPage = new AppShell(viewModel, service, db, store, compressor, infoContainer, userLogApiService);
    }

    protected override Window CreateWindow(IActivationState activationState)
    {
        // The page title and the title bar text follow the same rule: with the flag set, a client
        // named X is shown as "X Courses".
        if (AppConstants.HAVE_COURSES_IN_NAME)
        {
            MainPage.Title = AppConstants.CLIENT_NAME + " Courses";
        }
        else
        {
            MainPage.Title = $"{AppConstants.CLIENT_NAME}";
        }

        return new CustomWindow(MainPage)
        {
            TitleBar = new TitleBar
            {
                BackgroundColor = Color.FromHex("#4169E1"),
                Title = AppConstants.HAVE_COURSES_IN_NAME ? AppConstants.CLIENT_NAME + " Courses" : AppConstants.CLIENT_NAME
            }
        };
    }
}
