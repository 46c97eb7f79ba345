/*
 * Builds the chat login and chat page addresses from the current user's domain details and saves
 * them, with the stored token, into the shared user info container.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Threading.Tasks;
using LantaVia.ApiService.NetworkServices;
using LantaVia.Storage;
using LantaVia.Utils;

namespace LantaVia.ViewModels;

public class ChatViewModel(IUserInfoContainer infoContainer, ISmallDataStorage smallDataStorage, LoginAndAuthService authService, HomePageApiService apiService) : ObservableObject
{
    public async Task<bool> SetupChatUrls()
    {
        var userInfo = infoContainer.getUserInfo();
        // Both the public domain and the login path must be set; otherwise nothing is stored and
        // false is returned.
        if (userInfo?.personal_info.public_domain_url != null && userInfo?.personal_info.login_web_url != null)
        {
            // A missing token is stored as an empty string rather than null.
            var token = await smallDataStorage.GetToken() ?? "";
            var loginUrl = "https://" + userInfo.personal_info.public_domain_url + userInfo.personal_info.login_web_url;
            infoContainer.updateExternalLoginUrl(loginUrl);
            infoContainer.updateExternalUrl("https://" + userInfo.personal_info.public_domain_url + "/chat/");
            infoContainer.updateExternalToken(token);
            return true;
        }
        return false;
    }
}
