/*
 * Loads the home dashboard and the user's personal info. The constructor starts database setup
 * without awaiting it and keeps the task in databaseReady. GetUserInfo awaits that task before
 * saving, so db is set by the time it is used. GetDashboardData sets IsPageLoading around the
 * request and replaces each of the three collections with a new instance built from the response.
 */
using CommunityToolkit.Maui.Views;

using System.Collections.ObjectModel;
using LantaVia.ApiService.NetworkModels;
using LantaVia.ApiService.NetworkServices;
using LantaVia.Extenstions;
using LantaVia.Factory;
using LantaVia.Popups;
using LantaVia.Storage;
using LantaVia.Storage.Db;

namespace LantaVia.ViewModels;

public partial class HomePageViewModel : ObservableObject
{

    [ObservableProperty]
    public DashboardModal dashboardDataModel;
    [ObservableProperty]
    public ObservableCollection<Announcements> announcements = [];
    [ObservableProperty]
    public ObservableCollection<Your_Courses> yourCourses = [];
    [ObservableProperty]
    public ObservableCollection<Popular_Courses> popularCourses = [];
    [ObservableProperty]
    public bool isPageLoading = false;


    private readonly HomePageApiService homePageService;
    private readonly LoginAndAuthService authService;

    private IDataAccessLayer db;
    /// <summary>
    /// A fault from setupDatabase is rethrown when GetUserInfo awaits this task.
    /// </summary>
    private readonly Task databaseReady;

    public HomePageViewModel(HomePageApiService homePageService, LoginAndAuthService authService, ISmallDataStorage storage, DatabaseFactory factory)
    {
        this.homePageService = homePageService;
        this.authService = authService;

        // db stays null until GetDatabaseInstance completes; GetUserInfo waits for it.
        databaseReady = setupDatabase(factory);
    }


    /// <summary>
    /// Calling this again replaces db with whatever instance the factory returns then.
    /// </summary>
    public async Task setupDatabase(DatabaseFactory factory)
    {
        var dbInstance = await factory.GetDatabaseInstance();
        db = dbInstance;
    }


    public async Task GetDashboardData()
    {
        IsPageLoading = true;
        var response = await homePageService.GetDashboardData();

        // IsPageLoading is reset whatever the answer; an error alert shows first when unmasked.
        if (response.Status == Status.Success && response.Data != null)
        {
            // Each collection is replaced only when its list in the response is non-null; a null
            // list keeps the previous contents.
            DashboardDataModel = response.Data;
            {
                if (response.Data != null && response.Data.Dashboard_data.Announcements != null)
                {

                    //fresh load

                    Announcements = new ObservableCollection<Announcements>(response.Data.Dashboard_data.Announcements);
                    OnPropertyChanged(nameof(Announcements));
                }

                if (response.Data != null && response.Data.Dashboard_data.Your_courses != null)
                {

                    //fresh load

                    YourCourses = new ObservableCollection<Your_Courses>(response.Data.Dashboard_data.Your_courses);
                    OnPropertyChanged(nameof(YourCourses));
                }


                if (response.Data != null && response.Data.Dashboard_data.Popular_courses != null)
                {

                    //fresh load

                    PopularCourses = new ObservableCollection<Popular_Courses>(response.Data.Dashboard_data.Popular_courses);
                    OnPropertyChanged(nameof(PopularCourses));
                }



                IsPageLoading = false;
            }


        }
        else if (response.Status == Status.Error)
        {
            // A masked error, or a success response with null Data, shows nothing and falls
            // through to the reset below.
            if (!response.Message.ShouldMaskError())
            {
                await Shell.Current.DisplayAlert("Error", response.Message, "OK");

                IsPageLoading = false;
            }

        }
        // This reset runs on every path, so the spinner stops even after an unshown error.
        IsPageLoading = false;
    }

    public async Task GetUserInfo()
    {
        // The request goes out before the database wait, and the wait happens only when there is
        // data to save.
        var data = await authService.GetPersonalInfo();
        var userInfo = data.Data;
        if (userInfo != null && data.Status == Status.Success)
        {
            await databaseReady;
            await db.SavePersonalInfoAsync(userInfo);

        }

    }

}
