using System.Text.RegularExpressions;
using LantaVia.ApiService.NetworkModels;
using LantaVia.ApiService.NetworkServices;

namespace LantaVia.ViewModels;

/// <summary>
/// The sign-in page's logic: checks the phone number and asks the server to send an OTP to it.
/// </summary>
public partial class LoginAuthViewModel : ObservableObject
{
    private readonly LoginAndAuthService authService;

    [ObservableProperty]
    public GenericSuccessResponse? loginOtpResponse;

    public LoginAuthViewModel(LoginAndAuthService service)
    {
        authService = service;
    }

    /// <summary>
    /// Returns "OK" for a ten-digit number, else the message to show.
    /// </summary>
    public string ValidatePhoneNumber(string phoneNumber)
    {
        if (string.IsNullOrWhiteSpace(phoneNumber))
            return "Please enter your mobile number!";

        if (phoneNumber.Length != 10)
            return "Please enter a 10 digit mobile number!";

        if (!Regex.IsMatch(phoneNumber, @"^\d+$"))
            return "Invalid phone number";

        return "OK";
    }

    /// <summary>
    /// Asks for an OTP; the reply is kept in LoginOtpResponse. Returns null on success, else the
    /// message to show.
    /// </summary>
    public async Task<string?> GetOtpForUser(string phoneNumber)
    {
        GetOtpRequest request = new GetOtpRequest()
        {
            client_secret = "YOUR_CLIENT_SECRET",
            username = phoneNumber,
            client_id = "YOUR_CLIENT_ID",
            organization_id = "YOUR_ORGANIZATION_ID",
            grant_type = "password"
        };

        var response = await authService.AskOtp(request);

        if (response.Status == Status.Error)
            return response.Message ?? "";

        LoginOtpResponse = response.Data;
        return null;
    }
}
