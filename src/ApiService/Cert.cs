/*
 * Keeps certificate-related strings as ASCII byte arrays in public static fields, initialized once
 * when the class is first used.
 */
using System.Text;

namespace LantaVia.ApiService
{
    public static class Cert
    {
        /// <summary>
        /// These bytes are the string's characters, not Base64-decoded data, so any reader must
        /// decode them itself.
        /// </summary>
        public static byte[] prod_cert = Encoding.ASCII.GetBytes("YOUR_PROD_CLIENT_CERT_PFX_BASE64");
        public static byte[] prod_cert_pass = Encoding.ASCII.GetBytes("YOUR_PROD_CLIENT_CERT_PASSWORD_BASE64");

        public static byte[] debug_pin_cert = Encoding.ASCII.GetBytes("YOUR_DEBUG_PINNED_SERVER_CERT_BASE64");
        public static byte[] public_pin_cert = Encoding.ASCII.GetBytes("YOUR_PUBLIC_PINNED_SERVER_CERT_BASE64");
    }
}
