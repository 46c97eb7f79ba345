/*
 * Carries the fields of an OTP request: organization, username, user type, grant type and client
 * credentials.
 */
namespace LantaVia.ApiService.NetworkModels
{
    public class GetOtpRequest
    {
        public string organization_id { get; set; }

        public string username { get; set; }

        /// <summary>
        /// Defaults to "S" unless the caller sets another value.
        /// </summary>
        public string user_type { get; set; } = "S";

        public string grant_type { get; set; }

        public string client_id { get; set; }

        public string client_secret { get; set; }
    }
}
