using Microsoft.UI.Windowing;
using Microsoft.UI;
using Microsoft.UI.Xaml;
using WinRT.Interop;
using CommunityToolkit.Maui;
using FFImageLoading.Maui;
using Microsoft.Maui.LifecycleEvents;
using Syncfusion.Maui.Toolkit.Hosting;
using UraniumUI;
using Windows.Graphics;
using Microsoft.Extensions.DependencyInjection;
using CommunityToolkit.Maui.Storage;
using CommunityToolkit.Maui.Markup;
using LantaVia.ApiService.NetworkServices;
using Serilog;
using Serilog.Extensions.Logging;

namespace LantaVia;
using UraniumUI.Material;
using LantaVia.ViewModels;

/// <summary>
/// Program enrty point
/// </summary>
public static class MauiProgram
{
	/// <summary>
	/// During this phase of execution register services and set everything up for the maui window to load and run the app
	/// </summary>
	public static MauiApp CreateMauiApp()
	{
		// Builds the single MauiApp; every registration below must happen before Build is called.
		var builder = MauiApp.CreateBuilder();
		builder
			.UseMauiApp<App>()
			.UseSentry(options =>
			{
				options.Dsn = "https://examplePublicKey@o0.ingest.de.sentry.io/0";
				// A rate of 1.0 sends a trace for every transaction rather than a sample.
				options.TracesSampleRate = 1.0;
			})
			.UseMauiCommunityToolkit()
			.UseMauiCommunityToolkitMarkup()
			.UseFFImageLoading()
			.UseUraniumUI()
			.ConfigureSyncfusionToolkit()
			.UseUraniumUIMaterial()
            .ConfigureLifecycleEvents(events =>
            {
                events.AddWindows(wndLifeCycleBuilder =>
                {
                    wndLifeCycleBuilder.OnWindowCreated((window) =>
                    {
                        // The native window handle is needed to reach AppWindow, which MAUI does
                        // not expose directly.
                        var hWnd = WindowNative.GetWindowHandle(window);
                        var myWndId = Win32Interop.GetWindowIdFromWindow(hWnd);
                        var appWindow = AppWindow.GetFromWindowId(myWndId);

                        // Only an overlapped presenter can be maximized; any other presenter gets
                        // a fixed 1200x800 window placed at 360,140 instead.
                        if (appWindow.Presenter is OverlappedPresenter presenter)
                        {
                            presenter.Maximize();
                            presenter.IsResizable = true;

                        }
                        else
                        {
                            appWindow.MoveAndResize(new RectInt32
                            {
                                X = 360,
                                Y = 140,
                                Width = 1200,
                                Height = 800,
                            });
                        }
                    });
                });
            })
			.ConfigureFonts(fonts =>
			{
				// The second argument is the alias XAML refers to, so renaming one breaks every
				// style that uses it.
				fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
				fonts.AddFont("OpenSans-Semibold.ttf", "OpenSansSemibold");
				fonts.AddFont("RobotoCondensed-Black.ttf", "RobotoBlackNormal");
				fonts.AddFont("RobotoCondensed-BlackItalic.ttf", "RobotoBlackNormalItalic");
				fonts.AddFont("RobotoCondensed-Bold.ttf", "RobotoBold");
				fonts.AddFont("RobotoCondensed-BoldItalic.ttf", "RobotoBoldItalic");
				fonts.AddFont("RobotoCondensed-ExtraBold.ttf", "RobotoExtraBold");
				fonts.AddFont("RobotoCondensed-ExtraBoldItalic.ttf", "RobotoExtraBoldItalic");
				fonts.AddFont("RobotoCondensed-ExtraLight.ttf", "RobotoExtraLight");
				fonts.AddFont("RobotoCondensed-ExtraLightItalic.ttf", "RobotoExtraLightItalic");
				fonts.AddFont("RobotoCondensed-Italic.ttf", "RobotoItalic");
				fonts.AddFont("RobotoCondensed-Light.ttf", "RobotoLight");
				fonts.AddFont("RobotoCondensed-LightItalic.ttf", "RobotoLightItalic");
				fonts.AddFont("RobotoCondensed-Medium.ttf", "RobotoMedium");
				fonts.AddFont("RobotoCondensed-MediumItalic.ttf", "RobotoMediumItalic");
				fonts.AddFont("RobotoCondensed-Regular.ttf", "RobotoRegular");
				fonts.AddFont("RobotoCondensed-SemiBold.ttf", "RobotoSemiBold");
				fonts.AddFont("RobotoCondensed-SemiBoldItalic.ttf", "RobotoSemiBoldItalic");
				fonts.AddFont("RobotoCondensed-Thin.ttf", "RobotoThin");
				fonts.AddFont("RobotoCondensed-ThinItalic.ttf", "RobotoThinItalic");
			});


        // FileSaver.Default is a shared instance, so it is registered as a singleton rather than
        // constructed per request.
        builder.Services.AddSingleton<IFileSaver>(FileSaver.Default);
        builder.Services.AddFilePicker();

        // Logs roll daily into the app data folder and keep 31 files; with rolling on size off, a
        // day's file stops growing at 1024*1024*1024 bytes, i.e. 1 GiB.
        var logger = new LoggerConfiguration()
                     .WriteTo.File(
                               Path.Combine(FileSystem.Current.AppDataDirectory, "logs.txt"),
                               outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}",
                               rollingInterval: RollingInterval.Day,
                               retainedFileCountLimit: 31,
                               rollOnFileSizeLimit: false,
                               fileSizeLimitBytes: 1024 * 1024 * 1024)
                     .CreateLogger();

        // Routes Microsoft.Extensions.Logging loggers into this Serilog pipeline.
        builder.Logging.AddSerilog(logger);


        // ---------------- Register Networking Services --------------

        builder.Services.AddSingleton<LoginAndAuthService>();
        // API services are singletons, so any state they hold is shared across every page for the
        // app's lifetime.
        builder.Services.AddSingleton<CourseApiService>();
        builder.Services.AddSingleton<HomePageApiService>();
        builder.Services.AddSingleton<UserLogApiService>();
        builder.Services.AddSingleton<LiveClassApiService>();
        builder.Services.AddSingleton<Storage.ISmallDataStorage, Storage.SecureSmallDataStorage>();
        // The single-file downloader is shared, while the chunk downloader below is transient so
        // each multi-file download gets its own instance.
        builder.Services.AddSingleton<ApiService.ISingleFileDownloader, DownloadingSystem.SingleFileDownloader>();
        
        
        // Transient: a fresh chunk downloader is resolved for each consumer.
        builder.Services.AddTransient<ApiService.IMultiFileDownloader, DownloadingSystem.ChunksDownloader>();
            
        


        // ------------------ Register Data Storages ----------------


        builder.Services.AddSingleton<Storage.OnlyDbModels.SqLiteToModelsMapper> ();

        // One user info container for the whole app, so every view model sees the same signed-in
        // user.
        builder.Services.AddSingleton<Utils.IUserInfoContainer, Utils.UserInfoContainer>();

        // A single download index keeps all pages working against the same record of downloads.
        builder.Services.AddSingleton<Storage.IDownloadIndexer, Storage.DownloadIndexer>();

        //  --------------------- Register Helpers  -------------------

        // register the ServerLogger Here
        builder.Services.AddSingleton<Utils.ServerLogger>();


        // register the latency checker here
        builder.Services.AddSingleton<ApiService.LatencyChecker>();

        // register the database here
        builder.Services.AddSingleton<Factory.DatabaseFactory>();

        // register the zip extractor here
        builder.Services.AddTransient < Utils.IFileExtractor< bool > , Utils.ZipStreamExtractor>();

        // register platform storage
        builder.Services.AddTransient<Storage.IPlatformStorage, Storage.PlatformStorage>();



        // ------------------- Register ViewModels ------------------

        builder.Services.AddSingleton<NavigationViewModel>();
        
        // Registered as a singleton so every consumer shares one helper instance.
        builder.Services.AddSingleton<Utils.UniqueIdHelper>();
        
        // View models are transient, so each page resolution starts with fresh state; the
        // navigation view model above is the only shared one.
        builder.Services.AddTransient<LoginAuthViewModel>();
        builder.Services.AddTransient<OtpValidationViewModel>();
        builder.Services.AddTransient<DeviceRegistrationViewModel>();
        builder.Services.AddTransient<CourseViewModel>();
        builder.Services.AddTransient<CourseDetailsViewModel>();
        builder.Services.AddTransient<HomePageViewModel>();
        builder.Services.AddTransient<MyAccountViewModel>();
        builder.Services.AddTransient<NotificationsViewModel>();
        builder.Services.AddTransient<PdfViewerViewModel>();
        builder.Services.AddTransient<VersionControlViewModel>();
        builder.Services.AddTransient<NoticeBoardViewModel>();
        builder.Services.AddTransient<LiveClassesViewModel>();
        builder.Services.AddTransient<MainTestViewModel>();
        builder.Services.AddTransient<PrelimsTestViewModel>();
        builder.Services.AddTransient<SettingViewModel>();
        builder.Services.AddTransient<StoreViewModel>();
        builder.Services.AddTransient<MainsPracticeViewModel>();
        builder.Services.AddTransient<ChatViewModel>();
        builder.Services.AddTransient<EditPersonalInfoViewModel>();


        //----------------- Register Views -------------------

        builder.Services.AddTransient<Views.OtpPage>();
        // Pages are transient to match their transient view models, so navigating back to a page
        // builds a new instance.
        builder.Services.AddTransient<Views.CorePages.Courses>();
        builder.Services.AddTransient<Views.MainPage>();
        builder.Services.AddTransient<Views.CorePages.CourseDetails.CourseDetails>();
        builder.Services.AddTransient<Views.CorePages.RegisteredDevices>();
        builder.Services.AddTransient<Views.CorePages.DeviceMismatch>();
        builder.Services.AddTransient<Views.CorePages.GenericDeviceErrors>();
        builder.Services.AddTransient<Views.DeviceRegistration>();
        builder.Services.AddTransient<Views.CorePages.Home>();
        builder.Services.AddTransient<Views.CorePages.MyAccount>();
        builder.Services.AddTransient<Views.CorePages.Notifications>();
        builder.Services.AddTransient<Views.CorePages.Logout>();
        builder.Services.AddTransient<Views.CorePages.DeviceSwitchDetected>();
        builder.Services.AddTransient<Views.CorePages.NoticeBoard>();
        builder.Services.AddTransient<Views.CorePages.LiveClasses>();
        builder.Services.AddTransient<Views.CorePages.MainsTest>();
        builder.Services.AddTransient<Views.CorePages.PrelimsTest>();
        builder.Services.AddTransient<Views.CorePages.Settings>();
        builder.Services.AddTransient<Views.CorePages.Store>();
        builder.Services.AddTransient<Views.CorePages.Chat>();
        builder.Services.AddTransient<Views.CorePages.EditPersonalInfo>();


        //--------------------- Register Pop Ups -------------------

        builder.Services.AddTransient<Popups.ExtractingPopup>();
        // Popups are transient so each time one is shown it is a new instance.
        builder.Services.AddTransient<Popups.DownloadingPopup>();
        builder.Services.AddTransient<Popups.RequestVideoAccessPopup>();
        builder.Services.AddTransient<Popups.VmWarning>();
        builder.Services.AddTransient<Popups.ChooseDeviceRemovalReasonPopup>();
        builder.Services.AddTransient<Views.CorePages.VersionUpgrade>();
        builder.Services.AddTransient<Views.Viewers.PdfViewer>();
        // The namespace is spelled DownloadingSytem here, unlike DownloadingSystem above, and must
        // match the declaring namespace as written.
        builder.Services.AddTransient<DownloadingSytem.ChunkBasedMetadataDecryptor>();
        builder.Services.AddSingleton<Utils.LogFileCompressor>();
    
        // Maps the custom web view control to its own handler so the platform-specific
        // implementation is used instead of the default.
        builder.ConfigureMauiHandlers((handlers) => {
#if WINDOWS
            handlers.AddHandler<CustomViews.CustomWebview, CustomViews.CustomWebViewHandler>();
#endif
        });

        return builder.Build();
	}
}
