/*
 * Fetches an external auth token through the home page API service and turns it into a usable
 * token. It stores that token, along with two external URLs, in the shared user info container.
 * The token is URL-safe Base64 decoded, the current user's id is removed from it, and its
 * characters are reversed. FetchExternalToken returns true only when the URLs also pass their
 * checks and are stored.
 */
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using LantaVia.ApiService.NetworkModels;
using LantaVia.ApiService.NetworkServices;
using LantaVia.Extenstions;
using LantaVia.Storage;
using LantaVia.Utils;

namespace LantaVia.ViewModels
{
    public partial class PrelimsTestViewModel : ObservableObject
    {
        private readonly IUserInfoContainer userInfoContainer;
        private readonly HomePageApiService homePageApiService;

        public PrelimsTestViewModel(IUserInfoContainer infoContainer , HomePageApiService apiService)
        {

            userInfoContainer = infoContainer;
            homePageApiService = apiService;
        }

        public async Task<bool> FetchExternalToken()
        {

            var data = await homePageApiService.GetExternalAuthToken();
            var externalAuthToken = data.Data;

            // The token is transformed only on Success with a non-null At value. For example, a
            // decoded "cbaID" for user id "ID" loses "ID" to become "cba", which reversed gives
            // "abc".
            if (externalAuthToken != null && externalAuthToken.At != null && data.Status == Status.Success  )
            {
                var decodedExternalToken = UrlSafeBase64Decode(externalAuthToken.At);
                var cleanedToken = decodedExternalToken.Replace(userInfoContainer.getUserInfo()?.personal_info?.id ?? "","");
                var reversedString = String.Concat(cleanedToken.Reverse()).ToCharArray();
                var finaleToken = new string(reversedString);
                userInfoContainer.updateExternalToken(finaleToken);
                // The token has already been stored even when this check fails. A true result
                // needs a list URL longer than ten characters and a login URL that is present.
                if(externalAuthToken?.Prelims_test_series_list_url != null && externalAuthToken?.Prelims_test_series_list_url?.Length > 10 && externalAuthToken?.Login_web_url != null)
                {
                    var externalLoginUrl = externalAuthToken.Login_web_url;
                    userInfoContainer.updateExternalUrl(externalAuthToken?.Prelims_test_series_list_url ?? "");
                    userInfoContainer.updateExternalLoginUrl(externalLoginUrl);
                    return true;
                }
                return false;
            }
            else if (!data.Message.ShouldMaskError() && data.Status == Status.Error){
                return false;

            }

            return false;


        }
        /// <summary>
        /// Turns URL-safe Base64 into standard Base64 by mapping '-' to '+' and '_' to '/',
        /// restores the padding, and decodes the bytes as UTF-8.
        /// </summary>
        public static string UrlSafeBase64Decode(string encoded)
        {
            // Replace URL-safe characters and restore padding
            string base64 = encoded.Replace('-', '+').Replace('_', '/');
            // The padding follows from the length modulo 4: a remainder of 2 needs "==" and 3
            // needs "=", so a length of 6 becomes 8. A remainder of 1 is never valid Base64 and
            // throws, while 0 is used unchanged.
            switch (base64.Length % 4)
            {
                case 2: base64 += "=="; break;
                case 3: base64 += "="; break;
                case 1: throw new FormatException("Invalid base64 string length.");
            }

            byte[] data = Convert.FromBase64String(base64);

            return Encoding.UTF8.GetString(data);
        }
    }
}
