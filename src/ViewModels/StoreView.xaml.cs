/*
 * Prepares the external course site for the signed-in user. SetUrlInfo reads the stored user info.
 * It goes on only when the integration type matches AppConstants.INEGRATION_TYPE_ON_LORVERIX and
 * both the public domain and the login path are present. In that case it builds the login URL,
 * hands it, the all-courses URL and the saved token to the user-info container, and returns true.
 * Otherwise the container is left unchanged and it returns false.
 */
using System;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using Microsoft.Maui.Media;
using LantaVia.ApiService.NetworkModels;
using LantaVia.Storage.Db;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Controls;
using Microsoft.Maui.ApplicationModel;
using System.Text.Json;
using LantaVia.Utils;
using System.Net.Http;
using SixLabors.ImageSharp.PixelFormats;
using LantaVia.Views.CorePages;
using System.CodeDom.Compiler;
using LantaVia.Storage;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using LantaVia.ViewModels;

namespace LantaVia.ViewModels;
public partial class StoreViewModel : ObservableObject
{
    private IUserInfoContainer _infoContainer;
    private ISmallDataStorage _smallDataStorage;
    public StoreViewModel(IUserInfoContainer infoContainer, ISmallDataStorage smallDataStorage)
    {
        _infoContainer = infoContainer;
        _smallDataStorage = smallDataStorage;
    }
    public async Task<bool> SetUrlInfo()
    {
        var userinfo = _infoContainer.getUserInfo();
        // The null-conditional chain makes missing user info or personal info fail the test
        // instead of throwing. The type comparison ignores case.
        if (userinfo?.personal_info?.mains_test_integration_type?.Equals(Constants.AppConstants.INEGRATION_TYPE_ON_LORVERIX, StringComparison.OrdinalIgnoreCase) == true && userinfo?.personal_info.public_domain_url != null && userinfo?.personal_info.login_web_url != null)
        {
            // A missing token is passed on as an empty string.
            var token = (await _smallDataStorage.GetToken()) ?? "";

            // The domain and the login path are joined right after the scheme with no separator,
            // so any slash between them has to come from login_web_url itself.
            var loginUrl = "https://" + userinfo.personal_info.public_domain_url + userinfo.personal_info.login_web_url;
            _infoContainer.updateExternalLoginUrl(loginUrl);
            _infoContainer.updateExternalUrl((userinfo.personal_info.all_courses_url ?? ""));
            _infoContainer.updateExternalToken(token);

            return true;
        }
        return false;
    }
}
