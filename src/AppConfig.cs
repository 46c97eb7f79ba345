/*
 * Plain settable holder for a client logo value and an API URL.
 */
namespace LantaVia;

public class AppConfig
{
    public string ClientLogo { get; set; }

    public string ApiUrl { get; set; }
}
