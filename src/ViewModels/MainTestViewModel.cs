using LantaVia.ApiService.NetworkModels;
using LantaVia.ApiService.NetworkServices;
using LantaVia.Utils;

namespace LantaVia.ViewModels;

/// <summary>
/// The mains test web view's logic: fetches the external site's token and its mains test series
/// URL, as PrelimsTestViewModel does for prelims.
/// </summary>
public partial class MainTestViewModel : ObservableObject
{
    private readonly IUserInfoContainer userInfoContainer;
    private readonly HomePageApiService homePageApiService;

    public MainTestViewModel(IUserInfoContainer infoContainer, HomePageApiService apiService)
    {
        userInfoContainer = infoContainer;
        homePageApiService = apiService;
    }

    /// <summary>
    /// Stores the decoded token, the mains list URL (narrowed to the course when one is given)
    /// and the login URL; true when all were there.
    /// </summary>
    public async Task<bool> FetchExternalToken(string courseId)
    {
        var data = await homePageApiService.GetExternalAuthToken();
        var externalAuthToken = data.Data;
        if (externalAuthToken?.At == null || data.Status != Status.Success)
            return false;

        // The same steps as the prelims token: decoded, the user's id removed, the rest reversed.
        var cleanedToken = PrelimsTestViewModel.UrlSafeBase64Decode(externalAuthToken.At)
            .Replace(userInfoContainer.getUserInfo()?.personal_info?.id ?? "", "");
        userInfoContainer.updateExternalToken(new string(cleanedToken.Reverse().ToArray()));

        var listUrl = externalAuthToken.Mains_test_series_list_url;
        if (listUrl == null || listUrl.Length <= 10 || externalAuthToken.Login_web_url == null)
            return false;

        if (!string.IsNullOrEmpty(courseId))
            listUrl += (listUrl.Contains('?') ? "&" : "?") + "course_id=" + Uri.EscapeDataString(courseId);
        userInfoContainer.updateExternalUrl(listUrl);
        userInfoContainer.updateExternalLoginUrl(externalAuthToken.Login_web_url);
        return true;
    }
}

/// <summary>The mains practice tab's web view: the same external site and token as the mains test.</summary>
public partial class MainsPracticeViewModel : MainTestViewModel
{
    public MainsPracticeViewModel(IUserInfoContainer infoContainer, HomePageApiService apiService) : base(infoContainer, apiService)
    {
    }
}
