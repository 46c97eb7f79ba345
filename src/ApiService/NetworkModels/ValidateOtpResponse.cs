/*
 * The reply to an OTP check, holding just the access token.
 */
namespace LantaVia.ApiService.NetworkModels
{
    public class ValidateOtpResponse
    {
        public string access_token { get; set; }
    }
}
