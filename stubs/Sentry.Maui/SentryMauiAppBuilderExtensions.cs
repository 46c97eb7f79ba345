// Stand-in for Sentry.Maui's UseSentry (not served). The options type is the served Sentry
// package's; the app's configuration runs on them, and the SDK is not started: no error report
// leaves this machine.
using Sentry;

namespace Microsoft.Maui.Hosting;

public static class SentryMauiAppBuilderExtensions
{
    public static MauiAppBuilder UseSentry(this MauiAppBuilder builder, Action<SentryOptions> configureOptions)
    {
        var options = new SentryOptions();
        configureOptions(options);
        return builder;
    }
}
