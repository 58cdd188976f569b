/*
 * Builds and runs the browser-hosted Blazor Server version of the app. The shared UI's services
 * are registered with web implementations, most of them scoped so that each circuit keeps its own
 * per-user state. The pipeline then adds request localization, not-found re-execution, antiforgery
 * and static assets. Beside the Razor components sit three minimal endpoints: a sign-in route that
 * redirects straight back, a culture setter, and a medication-plan upload relayed to the API. Both
 * redirecting endpoints pass their return URL through Local.
 */
using Microsoft.AspNetCore.Localization;
using MudBlazor.Services;
using Cyvidex.App.Shared.Auth;
using Cyvidex.App.Shared.Localization;
using Cyvidex.App.Shared.Services;
using Cyvidex.App.Shared.Theming;
using Cyvidex.App.Web.Components;
using Cyvidex.App.Web.Services;
using Cyvidex.DeviceHealth;

var builder = WebApplication.CreateBuilder(args);
// Serve the UI library's and MudBlazor's static files from the build output, in any environment.
builder.WebHost.UseStaticWebAssets();
var services = builder.Services;

services.AddRazorComponents().AddInteractiveServerComponents();

// What MauiProgram.BuildMauiApp registers, with the web counterparts; per-user state is scoped to the circuit.
services.AddSingleton<IFormFactor, WebFormFactor>();
services.AddSingleton<IAppVersionService, DefaultAppVersionService>();
services.AddLocalization();
services.AddScoped<ILanguageProvider, WebLanguageProvider>();
services.AddMudServices();
services.AddScoped<IThemeProvider, WebThemeProvider>();
services.AddScoped<IAuthState, WebAuthState>();
services.AddAuthorizationCore();
services.AddCascadingAuthenticationState();
// ApiBaseUrl must be configured: when it is missing, new Uri(null) throws as soon as an API client
// is first created.
services.AddHttpClient<ICyvidexApiClient, CyvidexApiClient>(client => client.BaseAddress = new Uri(builder.Configuration["ApiBaseUrl"]!));
services.AddScoped<IMeProvider, MeProvider>();
services.AddScoped<IStorageBackend, BrowserStorageBackend>();
services.AddScoped<IActiveGymState, ActiveGymState>();
services.AddScoped<BrowserTimeProvider>();
services.AddSingleton(TimeProvider.System);
services.AddDeviceHealth();
services.AddScoped<IHealthSyncService, HealthSyncService>();
services.AddScoped<IHealthSyncScheduler, HealthSyncScheduler>();
services.AddScoped<IExternalBrowser, WebExternalBrowser>();
services.AddScoped<IExperienceModeState, ExperienceModeState>();
services.AddScoped<IAccountDeletionState, AccountDeletionState>();
services.AddScoped<IPendingInviteService, PendingInviteService>();
services.AddScoped<IPendingNavigationService, PendingNavigationService>();
services.AddScoped<IPendingBookingService, PendingBookingService>();
services.AddScoped<ICameraPermissionRequest, NoOpCameraPermissionRequest>();
services.AddScoped<IBarcodeScanner, BlazorBarcodeScanner>();
services.AddSingleton<IWindowsReleaseService, NoOpWindowsReleaseService>();
services.AddSingleton<IConnectorReleaseService, NoOpConnectorReleaseService>();

var app = builder.Build();

// The default providers take the culture from the query string, then from the cookie that /culture
// writes, then from Accept-Language; a locale outside SupportedLocales falls back to the default.
app.UseRequestLocalization(options => options
    .SetDefaultCulture(LanguageProviderDefaults.DefaultLocale)
    .AddSupportedCultures([.. LanguageProviderDefaults.SupportedLocales])
    .AddSupportedUICultures([.. LanguageProviderDefaults.SupportedLocales]));
// A route with no page renders the UI's not-found page.
app.UseStatusCodePagesWithReExecute("/not-found", createScopeForStatusCodePages: true);
app.UseAntiforgery();
app.MapStaticAssets();

// The sign-in service can't be had here: a plain stand-in that goes straight back.
app.MapGet("/Account/Login", (string? returnUrl) => Results.LocalRedirect(Local(returnUrl)));

// Stores the culture cookie that request localization reads, then goes back.
app.MapGet("/culture", (HttpContext context, string culture, string? returnUrl) =>
{
    // The cookie only takes effect on the next request, which is why the handler redirects instead
    // of rendering.
    context.Response.Cookies.Append(CookieRequestCultureProvider.DefaultCookieName,
        CookieRequestCultureProvider.MakeCookieValue(new RequestCulture(culture)));
    return Results.LocalRedirect(Local(returnUrl));
});

// The browser's medication-plan upload, handed on to the API.
app.MapPost("/upload/medication-plan-scan", async (IFormFile file, ICyvidexApiClient api, CancellationToken ct) =>
{
    await using var content = file.OpenReadStream();
    return Results.Ok(await api.UploadMedicationPlanScanAsync(content, file.FileName, file.ContentType, ct));
}).DisableAntiforgery();

// AddAdditionalAssemblies lets the router find the pages that live in the shared UI assembly.
app.MapRazorComponents<App>()
    .AddInteractiveServerRenderMode()
    .AddAdditionalAssemblies(typeof(Cyvidex.App.Shared.Routes).Assembly);

app.Run();

static string Local(string? url) => string.IsNullOrEmpty(url) || !url.StartsWith('/') || url.StartsWith("//") ? "/" : url;
