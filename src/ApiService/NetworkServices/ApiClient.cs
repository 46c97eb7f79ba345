using System.Net.Http.Headers;
using LantaVia.Config;
using LantaVia.Storage;
using LantaVia.Utils;

namespace LantaVia.ApiService.NetworkServices;

/// <summary>
/// Makes the HttpClient each API service uses. Every request carries the stored bearer token
/// ("AuthToken"), this PC's device id and the app version. When the API address setting
/// (AppConfig.ApiUrl) is set, requests go to that address instead, with the path after "/api/"
/// kept.
/// </summary>
public static class ApiClient
{
    public const string DeviceIdHeader = "device-id";
    public const string AppVersionHeader = "app-version";

    public static HttpClient GetHttpClient(string baseUrl)
    {
        var apiUrl = new Configs().AppConfig.ApiUrl;
        if (!string.IsNullOrEmpty(apiUrl))
            baseUrl = apiUrl.TrimEnd('/') + "/api/";
        return new HttpClient(new AuthHeadersHandler(new SecureSmallDataStorage(), new UniqueIdHelper()))
        {
            BaseAddress = new Uri(baseUrl),
        };
    }

    private sealed class AuthHeadersHandler(ISmallDataStorage storage, UniqueIdHelper uniqueIdHelper)
        : DelegatingHandler(new HttpClientHandler())
    {
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var token = await storage.GetToken();
            if (!string.IsNullOrEmpty(token))
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);

            request.Headers.TryAddWithoutValidation(DeviceIdHeader, await uniqueIdHelper.GetDeviceId(storage));
            request.Headers.TryAddWithoutValidation(AppVersionHeader, AppInfo.Current.VersionString);

            return await base.SendAsync(request, cancellationToken);
        }
    }
}
