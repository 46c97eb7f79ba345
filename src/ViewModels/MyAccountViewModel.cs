/*
 * GetUserInfo fetches the personal info and replaces UserInfo only on success, which notifies the
 * bound page.
 */
using LantaVia.ApiService.NetworkModels;
using LantaVia.ApiService.NetworkServices;

namespace LantaVia.ViewModels;

/// <summary>The account page's data: the personal info fetched from the server.</summary>
public partial class MyAccountViewModel : ObservableObject
{
    private readonly LoginAndAuthService authService;

    [ObservableProperty]
    public UserInfo? userInfo;

    public MyAccountViewModel(LoginAndAuthService service)
    {
        authService = service;
    }

    public async Task GetUserInfo()
    {
        var response = await authService.GetPersonalInfo();
        // On any other status the previous UserInfo stays, so the page keeps its old data.
        if (response.Status == Status.Success)
            UserInfo = response.Data;
    }
}
