namespace LantaVia.Config;

/// <summary>
/// The app's settings for views and services. ApiUrl is empty unless the LANTAVIA_API_URL
/// environment variable names another API address (ApiClient then sends every request there).
/// </summary>
public class Configs
{
    public const string ApiUrlVariable = "LANTAVIA_API_URL";

    public AppConfig AppConfig { get; } = new AppConfig
    {
        ClientLogo = "client_logo.png",
        ApiUrl = Environment.GetEnvironmentVariable(ApiUrlVariable) ?? "",
    };
}
