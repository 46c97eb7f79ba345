/*
 * Network probes and server-response handling: two connectivity checks (an HTTPS GET and an ICMP
 * ping), a sign-out sequence run on an HTTP 401, and routing of server error codes to Shell pages.
 * HandlePreconditionFailed and ShouldMaskError test the same nine code substrings, so any text
 * ShouldMaskError flags also has a route in HandlePreconditionFailed when it appears in a
 * response's Code. Navigation goes through the global Shell.Current, so these methods need an
 * active Shell.
 */
using System.Net;
using System.Net.NetworkInformation;
using Sentry.Extensibility;
using LantaVia.ApiService;
using LantaVia.ApiService.NetworkModels;
using LantaVia.Factory;
using LantaVia.Storage;
using LantaVia.Utils;

namespace LantaVia.Extenstions;

public static class HttpExtenstions
{
    /// <summary>
    /// Returns true only when the GET completes with a 2xx status. A timeout, DNS or TLS failure,
    /// or any other exception yields false instead of reaching the caller.
    /// </summary>
    public static async Task<bool> IsInternetAvailable()
    {
        try
        {
            using var client = new HttpClient();
            var response = await client.GetAsync("https://1.1.1.1/");
            return response.IsSuccessStatusCode;
        }
        catch
        {
            return false;
        }
    }

    public static bool IsConnectedToInternet(string hostNameOrAddress = "8.8.8.8") // Google DNS
    {
        try
        {
            using var ping = new Ping();
            // This is a blocking ping with a 1000 ms timeout. Only PingException becomes false;
            // other exception types reach the caller.
            var reply = ping.Send(hostNameOrAddress, 1000);
            return reply.Status == IPStatus.Success;
        }
        catch (PingException)
        {
            return false;
        }
    }

    /// <summary>
    /// On a 401 response, this tears down the signed-in session and returns to the main page. For
    /// any other status, or a null message, nothing changes beyond fetching the database instance.
    /// </summary>
    public static async Task LogoutUserIfInvalidToken(this HttpResponseMessage message, ISmallDataStorage smallStorage, DatabaseFactory factory)
    {
         var dbAccessLayer = await factory.GetDatabaseInstance();
        if (message != null && message.StatusCode == HttpStatusCode.Unauthorized)
        {
            smallStorage.ClearStorage();
            await dbAccessLayer.DeleteUserInfoAsync();
            GenericUtils.CloseChildProcesses();
            // This runs after the user-info delete, which still uses the instance obtained at the
            // top of the method.
            factory.DeleteInstance();

           // The absolute route "//MainPage" resets Shell to that root instead of pushing onto the
           // current stack.
           await Shell.Current.GoToAsync("//MainPage");
        }
    }


    /// <summary>
    /// Any status other than 401 returns altMessage unchanged.
    /// </summary>
    public static string GetLogoutMessage(this HttpResponseMessage message, string altMessage)
    {
        if (message.StatusCode == HttpStatusCode.Unauthorized)
        {
           return "You have been logged out";
        }

        else { return altMessage; }

    }

    /// <summary>
    /// Routes a server error code to its Shell page. The checks run in order and match by
    /// substring, so the first listed code found in Code wins, and an unmatched or null code
    /// navigates nowhere. Every exception is written to the console and swallowed.
    /// </summary>
    public static async Task HandlePreconditionFailed(this ErrorResponse errorString)
    {
        try
        {
        if (errorString?.Code?.Contains("D0001") ?? false)
        {

            // Navigation is skipped when the current route already contains the target name, so a
            // repeated error does not navigate to the page already shown.
            if (!Shell.Current.CurrentState.Location.OriginalString.Contains("GenericDeviceErrors"))
            {
                await Shell.Current.GoToAsync("//GenericDeviceErrors", false, new Dictionary<string, object>()
                {
                    ["code"] = errorString.Code,
                });
            }


        }

        else if (errorString?.Code?.Contains("D0002") ?? false)
        {

            if (!Shell.Current.CurrentState.Location.OriginalString.Contains("DeviceRegistration"))
            {
                await  Shell.Current.GoToAsync($"//DeviceRegistration", false);
            }

        }

        else if (errorString?.Code?.Contains("D0003") ?? false)
        {


            if (!Shell.Current.CurrentState.Location.OriginalString.Contains("GenericDeviceErrors"))
            {

                // A null Data is replaced by an empty ErrorData, so this page always receives a
                // "data" entry.
                await Shell.Current.GoToAsync("//GenericDeviceErrors", false, new Dictionary<string, object>()
                {
                    ["data"] = errorString.Data != null ? errorString.Data : new ErrorData(),
                    ["code"] = errorString.Code,
                });
            }



        }


        else if (errorString?.Code?.Contains("D0004") ?? false)
        {

            if (!Shell.Current.CurrentState.Location.OriginalString.Contains("DeviceMismatch"))
            {
                await Shell.Current.GoToAsync("//DeviceMismatch", false, new Dictionary<string, object>()
                {
                    ["data"] = errorString.Data != null ? errorString.Data : new ErrorData()
                });
            }


        }

        else if (errorString?.Code?.Contains("D0005") ?? false)
        {


            if (!Shell.Current.CurrentState.Location.OriginalString.Contains("GenericDeviceErrors"))
            {

                await Shell.Current.GoToAsync("//GenericDeviceErrors", false, new Dictionary<string, object>()
                {
                    ["code"] = errorString.Code,
                });
            }


        }

        else if (errorString?.Code?.Contains("S0004") ?? false)
        {
            if (!Shell.Current.CurrentState.Location.OriginalString.Contains("DeviceSwitchDetected"))
            {
                await Shell.Current.GoToAsync("//DeviceSwitchDetected", false, new Dictionary<string, object>() {
                            ["data"] = errorString.Data != null ? errorString.Data : new ErrorData()
            });
                        }



        }

        else if (errorString?.Code?.Contains("D0006") ?? false)
        {

            if (!Shell.Current.CurrentState.Location.OriginalString.Contains("EditPersonalInfo"))
            {
                await Shell.Current.GoToAsync("//EditPersonalInfo", false, new Dictionary<string, object>()
                {
                    ["data"] = errorString.Data != null ? errorString.Data : new ErrorData(),
                    ["code"] = errorString.Code,
                });
            }

        }


        else if (errorString?.Code?.Contains("V0003") == true ||
            errorString?.Code?.Contains("V0002") == true)
        {
            // V0003 and V0002 share one route, and this navigation has its own catch, which also
            // only logs.
            if (!Shell.Current.CurrentState.Location.OriginalString.Contains("VersionUpgrade"))
            {
                try
                {
                    await Shell.Current.GoToAsync("//VersionUpgrade", false, new Dictionary<string, object>()
                    {
                        ["data"] = errorString.Data != null ? errorString.Data : new ErrorData(),
                        ["code"] = errorString.Code,
                    });
                }
                catch (Exception ex) {
                    System.Console.WriteLine(ex.Message);
                }
                
            }

        }
        }
        catch (Exception ex)
        {
            System.Console.WriteLine(ex.Message);
        }
    }



    /// <summary>
    /// Returns true when the text contains any of the nine codes that HandlePreconditionFailed
    /// routes. A null string returns false.
    /// </summary>
    public static bool ShouldMaskError(this string errorString)
    {
        if (errorString?.Contains("D0001") ?? false)
        {
            return true;
        }

        else if (errorString?.Contains("D0002") ?? false)
        {
            return true;
        }

        else if (errorString?.Contains("D0003") ?? false)
        {
            return true;
        }

        else if (errorString?.Contains("D0004") ?? false)
        {
            return true;
        }

        else if (errorString?.Contains("D0005") ?? false)
        {
            return true;
        }

        else if (errorString?.Contains("D0006") ?? false)
        {
            return true;
        }

        else if (errorString?.Contains("S0004") ?? false)
        {
            return true;
        }

        else if (errorString?.Contains("V0003") ?? false)
        {
            return true;
        }

        else if (errorString?.Contains("V0002") ?? false)
        {
            return true;
        }

        else
            return false;
    }
}
