/*
 * Lets the user correct their name and email, send them to the server, or log out. The navigation
 * query values "data" and "code" fill PersonalInfoError and ErrorCode. OnNavigatedTo then copies
 * the name and email into the bound fields. SendUserInfo checks the name, then the email, shows a
 * loading popup while posting, and on success fetches personal info again before routing to the
 * course page. Logout signs out on the server and, when the internet is reachable, wipes local
 * user data and returns to the main page. Errors become alerts unless ShouldMaskError says to hide
 * them.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Maui.Views;
using LantaVia.ApiService.NetworkServices;
using LantaVia.Constants;
using LantaVia.Extenstions;
using LantaVia.Factory;
using LantaVia.Popups;
using LantaVia.Storage;
using LantaVia.Storage.Db;

namespace LantaVia.ViewModels;

[QueryProperty(nameof(PersonalInfoError), "data")]
[QueryProperty(nameof(ErrorCode), "code")]

public partial class EditPersonalInfoViewModel : ObservableObject
{
    private ApiService.NetworkServices.LoginAndAuthService _service;
    private readonly ISmallDataStorage storage;
    private readonly DatabaseFactory _factory;

    /// <summary>
    /// Set from the "data" query value; it must be non-null by the time OnNavigatedTo reads its
    /// Name and Email.
    /// </summary>
    [ObservableProperty]
    public ApiService.NetworkModels.ErrorData personalInfoError;
    [ObservableProperty]
    public string errorCode;


    [ObservableProperty]
    public string fullName;
    [ObservableProperty]
    public string userEmail;
    [ObservableProperty]
    public Config.Configs appConfig;

    /// <summary>
    /// One popup is created here and reused for every send; each outcome of SendUserInfo closes it.
    /// </summary>
    private readonly LoadingPopup Popup;

    public EditPersonalInfoViewModel(LoginAndAuthService loginApiService, ISmallDataStorage smallStorage, DatabaseFactory db)
    {
        _service = loginApiService;
        this.storage = smallStorage;
        _factory = db;

        fullName = string.Empty;
        userEmail = string.Empty;
        appConfig = new Config.Configs();

        Popup = new LoadingPopup();
    }


    /// <summary>
    /// Checks run in order: empty, whitespace only, no '@', no '.'. The first failing check picks
    /// the message. Only the presence of the characters is tested, so "a@b" fails on the dot while
    /// "@." passes.
    /// </summary>
    public async Task<bool> basicValidateEmail()
    {
        string error = string.Empty;
        if (UserEmail.Length == 0)
        {
            error = "Empty email is not allowed";
        }
        else if (UserEmail.AsSpan().IsWhiteSpace())
        {
            error = "Empty email is not allowed";
        }
        else if (!UserEmail.Contains("@"))
        {
            error = "invalid email format. Email must contain @";
        }
        else if (!UserEmail.Contains("."))
        {
            error = "invalid email format. Email must contain '.'(dot)";
        }
        else
        {
            return true;
        }

        // The alert is awaited on the main thread before false is returned, so the caller resumes
        // after the user dismisses it.
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            await Shell.Current.DisplayAlert("Validation error", error, "OK");
        });
        return false;

    }

    /// <summary>
    /// Same pattern as the email check: "" and "   " both fail with the same message, and any other
    /// text returns true without an alert.
    /// </summary>
    public async Task<bool> validateFullName()
    {
        string error = string.Empty;
        if (FullName.Length == 0)
        {
            error = "Empty name is not allowed";
        }
        else if (FullName.AsSpan().IsWhiteSpace())
        {
            error = "Empty name is not allowed";
        }
        else
        {
            return true;
        }

        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            await Shell.Current.DisplayAlert("Validation error", error, "OK");
        });
        return false;
    }

    [RelayCommand]
    public async Task Logout()
    {
        // The database instance is fetched before the server call, so local deletion later uses
        // this instance even though DeleteInstance runs afterwards.
        IDataAccessLayer dbInstance = await _factory.GetDatabaseInstance();
        var response = await _service.Logout();
        if (response.Status == ApiService.NetworkModels.Status.Success)
        {
            try
            {
                //deleting db and preference storage to avoid getting logged in on the next app start
                if (await Connectivity.Current.IsInternetReachableQuickCascadingAsync())
                {
                    Utils.GenericUtils.CloseChildProcesses();

                    // User info is deleted and storage cleared before the factory drops its
                    // instance, so the next GetDatabaseInstance starts without the stored login.
                    await dbInstance.DeleteUserInfoAsync();
                    storage.ClearStorage();
                    _factory.DeleteInstance();

                    await Shell.Current.GoToAsync("//MainPage");
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                await Shell.Current.DisplayAlert("Error", ex.Message, "OK");
            }

        }
        else
        {

            // A masked failure message leaves the user on the page with no alert.
            if (!response.Message.ShouldMaskError())
            {
                await Shell.Current.DisplayAlert("Warning", response.Message, "OK");
            }
        }

    }

    [RelayCommand]
    public async Task SendUserInfo()
    {

        try
        {

            // The name is checked first; when it fails, the email is never checked, so only one
            // alert appears.
            if (!await validateFullName())
            {
                return;
            }
            if (!await basicValidateEmail())
            {
                return;
            }

            var currentPage = Shell.Current.CurrentPage;
            // The popup opens only after both checks pass, so failed validation has nothing to
            // close.
            currentPage.ShowPopup(Popup);


            var response = await _service.SendUserInfo(FullName, UserEmail);

            if (response.Status == ApiService.NetworkModels.Status.Success)
            {

                // The popup is closed before the follow-up GetPersonalInfo request, so that
                // request runs without it.
                Popup.Close();
                var personalInfoResponse = await _service.GetPersonalInfo();
                var personalResponse = personalInfoResponse;
                // A status that is neither Error nor Success gives no alert and no navigation.
                if (personalResponse.Status == ApiService.NetworkModels.Status.Error)
                {

                    await MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        if (!personalResponse.Message.ShouldMaskError())
                        {
                            await Shell.Current.DisplayAlert("Validation error", personalResponse.Message, "OK");
                        }
                    });
                }
                else if (personalResponse.Status == ApiService.NetworkModels.Status.Success)
                {
                    await Shell.Current.GoToAsync(AppConstants.COURSE_ROUTE);
                }
            }
            else
            {
                Popup.Close();
                if (response.Status == ApiService.NetworkModels.Status.Error)
                {
                    var error = response.Message;

                    if (!error.ShouldMaskError())
                    {
                        await MainThread.InvokeOnMainThreadAsync(async () =>
                        {
                            await Shell.Current.DisplayAlert("Validation error", error, "OK");
                        });

                    }

                }

            }
        }
        catch (Exception e)
        {
            {
                // Any exception from the requests or the navigation ends here. The popup is closed
                // and the message is shown unless masked.
                Popup.Close();
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    if (!e.Message.ShouldMaskError())
                    {
                        await Shell.Current.DisplayAlert("Error", e.Message, "OK");
                    }
                });

            }
        }
    }

    public void OnNavigatedTo()
    {
        // These assignments go through the generated setters, so bound entries update.
        // PersonalInfoError must already hold the query data.
        FullName = PersonalInfoError.Name;
        UserEmail = PersonalInfoError.Email;
    }

}
