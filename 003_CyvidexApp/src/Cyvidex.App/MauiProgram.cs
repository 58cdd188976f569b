using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using Auth0.OidcClient;
using Cyvidex.DeviceHealth;
using Cyvidex.App.Services;
using Cyvidex.App.Shared.Auth;
using Cyvidex.App.Shared.Services;
using Cyvidex.App.Shared.Localization;
using Cyvidex.App.Shared.Theming;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor.Services;
using Microsoft.Maui.Controls.Hosting;
using Microsoft.Maui.Hosting;
using Microsoft.Maui.Storage;
using Sentry;
using Sentry.Maui;

namespace Cyvidex.App
{
    public static class MauiProgram
    {
        // Sentry DSN is read from configuration so it can be overridden
        // without a code edit. Empty/missing DSN just means Sentry doesn't
        // initialise; the app still runs.
        private const string SentryConfigKey = "Sentry:AppWindows:Dsn";

        public static MauiApp CreateMauiApp()
        {
            // Outermost last-ditch net so any exception that escapes
            // BuildMauiApp is traced and reported to Sentry. The exception
            // is re-thrown so callers still see the original one.
            try
            {
                return BuildMauiApp();
            }
            catch (Exception ex)
            {
                // Each reporting step has its own catch, so a failure in tracing cannot stop the
                // Sentry attempt.
                try
                {
                    var msg = $"FATAL during MauiProgram.BuildMauiApp: {ex.GetType().FullName}: {ex.Message}\n{ex}";
                    Trace.TraceError("[{0}] {1}", BootLogTag, msg);
                }
                catch { /* never let logging mask the original exception */ }

                try
                {
                    SentrySdk.CaptureException(ex, scope =>
                    {
                        scope.SetTag("source", "maui-program-build");
                        scope.Level = SentryLevel.Fatal;
                    });
                    // Blocks up to two seconds so the fatal event can leave before the exception
                    // propagates.
                    SentrySdk.FlushAsync(TimeSpan.FromSeconds(2)).GetAwaiter().GetResult();
                }
                catch { /* Sentry itself may be what failed; soldier on */ }

                // A bare rethrow keeps the original stack trace for the caller.
                throw;
            }
        }

        private const string BootLogTag = "CyvidexBoot";

        // Reads a packaged asset fully into memory so it can be handed to
        // the configuration builder as a stream.
        private static MemoryStream ReadAppPackageFileToMemoryStream(string fileName)
        {
            // Blocks on the async open because the builder runs synchronously; the source stream
            // is disposed once copied.
            using var src = FileSystem.OpenAppPackageFileAsync(fileName).GetAwaiter().GetResult();
            var ms = new MemoryStream();
            src.CopyTo(ms);
            // Rewinds to the start, or the JSON reader would see an empty stream.
            ms.Position = 0;
            return ms;
        }

        private static MauiApp BuildMauiApp()
        {
            var builder = MauiApp.CreateBuilder();
            builder
                .UseMauiApp<App>()
                .ConfigureFonts(fonts =>
                {
                    fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
                    fonts.AddFont("Quicksand.ttf", "Quicksand");
                });

            // appsettings.json is loaded from the app package as a stream.
            var rawConfig = new ConfigurationBuilder()
                .AddJsonStream(ReadAppPackageFileToMemoryStream("appsettings.json"));

            // Optional local overrides.
            try
            {
                // Added after appsettings.json, so any key here overrides the base file. Only a
                // missing file is skipped; other errors still surface.
                rawConfig.AddJsonStream(ReadAppPackageFileToMemoryStream("appsettings.Local.json"));
            }
            catch (FileNotFoundException)
            {
                // Local override is optional — silent skip is fine.
            }

            // JSON is parsed here, so malformed content in either file throws at this point.
            var configuration = rawConfig.Build();
            // Merges into the host configuration so registered services can read the same keys.
            builder.Configuration.AddConfiguration(configuration);
            var sentryDsn = !string.IsNullOrEmpty(SentryConfigKey)
                ? builder.Configuration[SentryConfigKey]
                : null;

            // A blank or whitespace DSN leaves Sentry uninitialised and skips the launch message.
            if (!string.IsNullOrWhiteSpace(sentryDsn))
            {
                builder.UseSentry(options =>
                {
                    options.Dsn = sentryDsn;
                    options.Environment = "Production";
                    options.TracesSampleRate = 0.1;
                    options.MinimumEventLevel = Microsoft.Extensions.Logging.LogLevel.Warning;
                    // Tag every event with the host platform.
                    options.SetBeforeSend(evt => { evt.SetTag("platform", "windows"); return evt; });
                });
                // Sent only when a DSN is set, as one launch marker per start.
                SentrySdk.CaptureMessage($"MAUI launched (TFM={Environment.Version}, RID={RuntimeInformation.RuntimeIdentifier})", SentryLevel.Info);
            }

            // Shared companion services.
            builder.Services.AddSingleton<IFormFactor, FormFactor>();
            builder.Services.AddSingleton<IAppVersionService, DefaultAppVersionService>();

            builder.Services.AddMauiBlazorWebView();

            // Localization.
            builder.Services.AddLocalization();
            builder.Services.AddScoped<ILanguageProvider, MauiLanguageProvider>();

            // MudBlazor: registers the dialog/snackbar/popover services.
            // The fully-qualified path avoids clashing with the other
            // `ServiceCollectionExtensions` imported above.
            MudBlazor.Services.ServiceCollectionExtensions.AddMudServices(builder.Services);

            // Theming: host-side persistence of the theme settings.
            builder.Services.AddScoped<IThemeProvider, MauiThemeProvider>();

            // Read Auth0 + API base URL from configuration.
            var apiBaseUrl = configuration["ApiBaseUrl"];
            if (string.IsNullOrWhiteSpace(apiBaseUrl))
            {
                // Last-resort fallback.
                apiBaseUrl = "https://cyvidex.example/";
            }

            var auth0Domain = configuration["Auth0:Domain"];
            var auth0ClientId = configuration["Auth0:MauiClientId"];
            var auth0Audience = configuration["Auth0:Audience"];

            // Audience is read but not required; domain and client id alone switch on
            // authentication.
            var hasAuth0Config =
                !string.IsNullOrWhiteSpace(auth0Domain) &&
                !string.IsNullOrWhiteSpace(auth0ClientId);

            if (hasAuth0Config)
            {
                var redirectUri = "io.briverex.cyvidex://callback";
                // The factory defers creating the client until something first resolves it.
                // offline_access asks for a refresh token.
                builder.Services.AddSingleton(_ => new Auth0Client(new Auth0ClientOptions
                {
                    Domain = auth0Domain!,
                    ClientId = auth0ClientId!,
                    Scope = "openid profile email offline_access",
                    RedirectUri = redirectUri,
                    PostLogoutRedirectUri = redirectUri,
                }));
                builder.Services.AddSingleton<IAuthState, MauiAuthState>();
                // Registered only in this branch, so the handler attachment below must keep the
                // same condition or client resolution fails.
                builder.Services.AddTransient<MauiBearerTokenHandler>();
            }
            else
            {
                // No Auth0 config — shell still works, /api calls just go unauthenticated.
                builder.Services.AddSingleton<IAuthState, NoOpAuthState>();
            }

            builder.Services.AddAuthorizationCore();
            builder.Services.AddCascadingAuthenticationState();
            builder.Services.AddScoped<AuthenticationStateProvider, MauiAuthenticationStateProvider>();

            // API client with the platform BaseAddress. The bearer-token handler
            // is only attached when Auth0 is configured.
            var httpBuilder = builder.Services.AddHttpClient<ICyvidexApiClient, CyvidexApiClient>(client =>
            {
                // Runs when a client is created, so a malformed ApiBaseUrl throws then rather than
                // at startup.
                client.BaseAddress = new Uri(apiBaseUrl);
            });
            if (hasAuth0Config)
            {
                httpBuilder.AddHttpMessageHandler<MauiBearerTokenHandler>();
            }

            builder.Services.AddSingleton<IMeProvider, MeProvider>();
            builder.Services.AddSingleton<IStorageBackend, PreferencesStorageBackend>();
            builder.Services.AddSingleton<IActiveGymState, ActiveGymState>();

            builder.Services.AddSingleton<BrowserTimeProvider>();
            // Exposes the system clock so consumers can take a substitute time source.
            builder.Services.AddSingleton<TimeProvider>(TimeProvider.System);

            // Device health sync.
            builder.Services.AddDeviceHealth();
            builder.Services.AddSingleton<IHealthSyncService, HealthSyncService>();
            builder.Services.AddSingleton<IHealthSyncScheduler, HealthSyncScheduler>();

            builder.Services.AddSingleton<IExternalBrowser, MauiExternalBrowser>();
            builder.Services.AddSingleton<IExperienceModeState, ExperienceModeState>();

            builder.Services.AddSingleton<IAccountDeletionState, AccountDeletionState>();

            builder.Services.AddSingleton<IPendingInviteService, PendingInviteService>();

            builder.Services.AddSingleton<IPendingNavigationService, PendingNavigationService>();

            builder.Services.AddScoped<IPendingBookingService, PendingBookingService>();

            // Barcode scan.
            builder.Services.AddScoped<ICameraPermissionRequest, MauiCameraPermissionRequest>();
            builder.Services.AddScoped<IBarcodeScanner, BlazorBarcodeScanner>();

            builder.Services.AddScoped<IBmpFilePicker, MauiBmpFilePicker>();

            builder.Services.AddSingleton<IWindowsReleaseService, NoOpWindowsReleaseService>();

            builder.Services.AddSingleton<IConnectorReleaseService, NoOpConnectorReleaseService>();

            // Apply the persisted locale before any component resolves localized strings.
            var saved = Microsoft.Maui.Storage.Preferences.Default.Get<string>(
                "cyvidex.locale", "en");
            // An unknown saved culture name throws here and stops the build.
            var savedCulture = new System.Globalization.CultureInfo(saved);
            // Set before Build so threads without an explicit culture start in the saved locale.
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = savedCulture;
            System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = savedCulture;

            return builder.Build();
        }
    }
}
