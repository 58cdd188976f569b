/*
 * Supplies the test doubles and the bunit context the app's UI tests run in. FakeApi is an
 * HttpMessageHandler that records every request as "METHOD path" with its body, then answers from
 * a route table or with 404; Client wraps it in the real CyvidexApiClient. UiContext registers the
 * app's services, backing auth, storage and the API with these doubles. Tests register Api routes
 * and then render, and a route can be replaced at any time, even from inside another route's
 * handler.
 */
using System.Net;
using System.Net.Http.Json;
using Cyvidex.App.Shared.Auth;
using Cyvidex.App.Shared.Localization;
using Cyvidex.App.Shared.Services;
using Cyvidex.App.Shared.Theming;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using MudBlazor.Services;

namespace Cyvidex.App.Shared.Tests;

/// <summary>The API as the tests answer it: one handler per "METHOD path"; anything else is 404.</summary>
public sealed class FakeApi : HttpMessageHandler
{
    /// <summary>
    /// Keyed by "METHOD path"; registering the same key again replaces the earlier answer.
    /// </summary>
    private readonly Dictionary<string, Func<HttpRequestMessage, HttpResponseMessage>> _routes = new();

    /// <summary>
    /// Every request is recorded in arrival order, before any delay and before routing, so calls
    /// answered with 404 appear here too.
    /// </summary>
    public List<(string Call, string? Body)> Calls { get; } = [];

    /// <summary>When set, answers come after this delay, off the renderer's thread, as a network's do.</summary>
    public TimeSpan Latency { get; set; }

    public void On(string call, Func<HttpRequestMessage, HttpResponseMessage> answer) => _routes[call] = answer;

    /// <summary>
    /// The lambda builds a new response for each request, so a route can be answered repeatedly
    /// even though response content is read only once.
    /// </summary>
    public void Json(string call, object body) => On(call, _ => new HttpResponseMessage(HttpStatusCode.OK) { Content = JsonContent.Create(body) });

    public void Status(string call, HttpStatusCode status) => On(call, _ => new HttpResponseMessage(status));

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken ct)
    {
        // AbsolutePath leaves out the query string, so a request with query parameters still
        // matches the route registered for its path.
        var call = $"{request.Method} {request.RequestUri!.AbsolutePath}";
        Calls.Add((call, request.Content is null ? null : await request.Content.ReadAsStringAsync(ct)));
        // ConfigureAwait(false) lets the answer resume away from the renderer's context, as a real
        // network answer would.
        if (Latency > TimeSpan.Zero) await Task.Delay(Latency, ct).ConfigureAwait(false);
        return _routes.TryGetValue(call, out var answer) ? answer(request) : new HttpResponseMessage(HttpStatusCode.NotFound);
    }

    /// <summary>
    /// The client's base address lets relative API paths resolve; auth is optional for tests that
    /// need no sign-in state.
    /// </summary>
    public CyvidexApiClient Client(IAuthState? auth = null) =>
        new(new HttpClient(this) { BaseAddress = new Uri("http://api.test/") }, NullLogger<CyvidexApiClient>.Instance, auth);
}

/// <summary>The host's sign-in state, as a test sets it.</summary>
public sealed class TestAuthState : IAuthState
{
    public bool IsLoggedIn { get; set; } = true;
    public string? UserId => null;
    public string? DisplayName => null;
    public event Action? OnAuthChanged;
    /// <summary>
    /// Raises OnAuthChanged so a test can act out a sign-in change at a point of its choosing.
    /// </summary>
    public void Changed() => OnAuthChanged?.Invoke();
    public Task LoginAsync(string? connection = null, string? screenHint = null) => Task.CompletedTask;
    public Task LogoutAsync() => Task.CompletedTask;
    public Task<string?> GetAccessTokenAsync(CancellationToken ct = default) => Task.FromResult<string?>(null);
}

public sealed class MemoryStorage : IStorageBackend
{
    /// <summary>
    /// Values is public so tests can check what services wrote; a missing key reads as null.
    /// </summary>
    public Dictionary<string, string?> Values { get; } = new();
    public Task<string?> GetAsync(string key, CancellationToken ct = default) => Task.FromResult(Values.GetValueOrDefault(key));
    public Task SetAsync(string key, string? value, CancellationToken ct = default) { Values[key] = value; return Task.CompletedTask; }
}

/// <summary>The host-provided pieces of the shell (theme, form factor, language), in their plainest form.</summary>
public sealed class TestHost : IThemeProvider, IFormFactor, ILanguageProvider
{
    public bool IsDarkMode { get; private set; }
    public event Action? Changed;
    public Task InitializeAsync() => Task.CompletedTask;
    /// <summary>
    /// Stores the choice and raises Changed so subscribers repaint, as a host theme switch would.
    /// </summary>
    public Task SetDarkModeAsync(bool isDarkMode) { IsDarkMode = isDarkMode; Changed?.Invoke(); return Task.CompletedTask; }
    public string GetFormFactor() => "Web";
    public string GetPlatform() => "Test";
    public string CurrentLocale => "en";
    public IReadOnlyList<string> SupportedLocales => LanguageProviderDefaults.SupportedLocales;
    public Task SetLocaleAsync(string locale, string? returnUrl = null, CancellationToken ct = default) => Task.CompletedTask;
}

/// <summary>A bunit context with the services MauiProgram registers, the API answered by <see cref="Api"/>.</summary>
public sealed class UiContext : BunitContext
{
    public FakeApi Api { get; } = new();
    public TestAuthState Auth { get; } = new();
    public MemoryStorage Storage { get; } = new();

    public UiContext()
    {
        // Loose mode answers JS interop calls that have no setup with default values instead of
        // failing, which MudBlazor components need when rendered under bunit.
        JSInterop.Mode = JSRuntimeMode.Loose;
        AddAuthorization();
        var host = new TestHost();
        Services.AddMudServices();
        Services.AddLocalization();
        Services.AddSingleton<IThemeProvider>(host);
        Services.AddSingleton<IFormFactor>(host);
        Services.AddSingleton<ILanguageProvider>(host);
        Services.AddSingleton<IAuthState>(Auth);
        Services.AddSingleton<IStorageBackend>(Storage);
        // The API client shares Auth with the rest of the services, so a test's sign-in changes
        // reach it too.
        Services.AddSingleton<ICyvidexApiClient>(Api.Client(Auth));
        Services.AddScoped<IMeProvider, MeProvider>();
        Services.AddScoped<IActiveGymState, ActiveGymState>();
        Services.AddScoped<IExperienceModeState, ExperienceModeState>();
        Services.AddScoped<IAccountDeletionState, AccountDeletionState>();
        Services.AddScoped<IPendingNavigationService, PendingNavigationService>();
        Services.AddSingleton<IAppVersionService, DefaultAppVersionService>();
        Services.AddSingleton(TimeProvider.System);
    }

    /// <summary>
    /// Builds a signed-in user with the Member role, an email derived from the lowercased name, and
    /// the given organisation locations.
    /// </summary>
    public static MeDto Member(string name, params OrgLocationDto[] locations) => new(
        new UserDto(Guid.NewGuid(), name.ToLowerInvariant() + "@example.org", name, UserRole.Member, "en", true, DateTimeOffset.UtcNow),
        [], [], locations);
}
