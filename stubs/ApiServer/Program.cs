// Stand-in for the app's backend REST API (the real one cannot be had here): one ASP.NET Core
// minimal API on 127.0.0.1 serving every endpoint the app calls, with real state seeded from
// seed.json. Start: dotnet run --project stubs/ApiServer [-- --urls http://127.0.0.1:5080]
// OTPs are printed and written to {data}/otp-{mobile}.txt (data: APISERVER_DATA, default a temp
// folder).
namespace ApiServer;

public static class Program
{
    public static void Main(string[] args)
    {
        var urls = args.SkipWhile(a => a != "--urls").Skip(1).FirstOrDefault() ?? "http://127.0.0.1:5080";
        var media = args.SkipWhile(a => a != "--media-urls").Skip(1).FirstOrDefault() ?? "https://127.0.0.1:5081";
        var app = Server.Create(urls, media, Path.Combine(AppContext.BaseDirectory, "seed.json"),
            Environment.GetEnvironmentVariable("APISERVER_DATA") ?? Path.Combine(Path.GetTempPath(), "lantavia-api"));
        app.Run();
    }
}
