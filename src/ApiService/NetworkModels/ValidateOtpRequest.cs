/*
 * Fields of the OTP sign-in request; the same set GetOtpRequest carries, with the typed OTP added
 * in password.
 */
namespace LantaVia.ApiService.NetworkModels
{
    public class ValidateOtpRequest
    {
        public string grant_type { get; set; }

        public string client_id { get; set; }

        public string client_secret { get; set; }

        public string username { get; set; }

        /// <summary>The OTP the user typed.</summary>
        public string password { get; set; }

        public string organization_id { get; set; }
    }
}
