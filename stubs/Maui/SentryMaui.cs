// Stand-in for Sentry.Maui's UseSentry, not the real package: the real Sentry SDK (package Sentry) is started with the
// options the app sets; MAUI's own event hooks (which Sentry.Maui adds) have nothing to hook here.
using Microsoft.Maui.Hosting;
using Sentry.Extensions.Logging;

namespace Sentry.Maui
{
    public class SentryMauiOptions : SentryHostOptions;
}

namespace Microsoft.Maui.Hosting
{
    public static class SentryMauiAppBuilderExtensions
    {
        public static MauiAppBuilder UseSentry(this MauiAppBuilder builder, Action<Sentry.Maui.SentryMauiOptions> configureOptions)
        {
            var options = new Sentry.Maui.SentryMauiOptions();
            configureOptions(options);
            Sentry.SentrySdk.Init(options);
            return builder;
        }
    }
}
