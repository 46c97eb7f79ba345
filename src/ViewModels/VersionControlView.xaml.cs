/*
 * View model for the version-control page. It receives an error code and device error data as
 * Shell query parameters. SkipThisVersion asks the service to skip the current version and, on
 * success, refreshes the personal info and then navigates to the course route. Any exception is
 * written to the console and shown in an alert. GetNewUpdate opens the build download link from
 * the device errors in the browser.
 */
using LantaVia.ApiService.NetworkModels;
using LantaVia.ApiService.NetworkServices;
using Microsoft.Maui.Media;
using Microsoft.Maui.Devices;
using LantaVia.Factory;
using Microsoft.Extensions.DependencyInjection;
using LantaVia.Constants;
using Microsoft.Maui.ApplicationModel;
using LantaVia.Storage;
using LantaVia.Storage.Db;
using System.Diagnostics.CodeAnalysis;
using LantaVia.Utils;
using LantaVia.Config;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace LantaVia.ViewModels;

[QueryProperty("ErrorCode", "code")]
[QueryProperty("DeviceErrors", "data")]

public partial class VersionControlViewModel : ObservableObject
{
    private readonly LoginAndAuthService _service;
    private readonly DatabaseFactory _db;
    private readonly ISmallDataStorage _storageService;

    [ObservableProperty]
    private ErrorData deviceErrors;

    [ObservableProperty]
    private string errorCode;

    [ObservableProperty]
    public Configs appConfig;


    public VersionControlViewModel(LoginAndAuthService service, DatabaseFactory db, ISmallDataStorage storage)
    {
        _service = service;
        _db = db;
        _storageService = storage;
        // AppConfig starts as a new Configs, so bindings never see null.
        AppConfig = new Configs();
    }

    [RelayCommand]
    public async Task SkipThisVersion()
    {
        try
        {
            var returnValue = await _service.SkipThisVersion();
            if (returnValue.Status == Status.Success)
            {
                // The boolean save result is not checked, so navigation goes ahead whether or not
                // the save worked.
                await FetchUserInfo();
                await Shell.Current.GoToAsync((AppConstants.COURSE_ROUTE));
            }
        }
        catch (Exception e)
        {
            Console.WriteLine(e.Message);
            await Shell.Current.DisplayAlert("Warning", e.Message, "ok");
        }
    }
    public async Task<bool> FetchUserInfo()
    {
        Resource<UserInfo> data = await _service.GetPersonalInfo();

        UserInfo? userInfo = data.Data;
        bool wasSaveSuccessfull = false;

        // Phone number and ck are stored only when the fetch reported success.
        if (_db != null && userInfo != null && data.Status == Status.Success)
        {
            _storageService.storePhoneNumber(userInfo.personal_info.mobile);
            _storageService.storeck(userInfo.personal_info.ck);
        }
        // This check ignores the status, so returned data with a non-success status is still
        // saved. The database is looked up by the mobile number and ck from that data.
        if (_db != null && userInfo != null)
        {
            IDataAccessLayer dbInstance = await _db.GetDatabaseInstance(userInfo.personal_info.mobile, userInfo.personal_info.ck);
            wasSaveSuccessfull = await dbInstance.SavePersonalInfoAsync(userInfo);
        }

        // Stays false when no user info came back or there is no database factory.
        return wasSaveSuccessfull;
    }


    [RelayCommand]
    public async Task GetNewUpdate()
    {
        // Without data or a link there is nothing to open.
        if (string.IsNullOrEmpty(DeviceErrors?.Lorverix_windows_build_download_link)) return;
        await Browser.Default.OpenAsync(DeviceErrors.Lorverix_windows_build_download_link, BrowserLaunchMode.SystemPreferred);
    }
}
