using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Server.ProtectedBrowserStorage;
using Microsoft.JSInterop;
using Cyvidex.App.Shared.Localization;
using Cyvidex.App.Shared.Services;
using Cyvidex.App.Shared.Theming;

namespace Cyvidex.App.Web.Services;

/// <summary>The UI branches on "Web" for what only a browser has (the footer, the upload form).</summary>
public sealed class WebFormFactor : IFormFactor
{
    public string GetFormFactor() => "Web";
    public string GetPlatform() => "Web";
}

/// <summary>The locale is the request's culture; choosing one stores the culture cookie (through
/// <c>/culture</c>) and reloads to the return URL.</summary>
public sealed class WebLanguageProvider(NavigationManager nav) : ILanguageProvider
{
    public string CurrentLocale => CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
    public IReadOnlyList<string> SupportedLocales => LanguageProviderDefaults.SupportedLocales;

    public Task SetLocaleAsync(string locale, string? returnUrl = null, CancellationToken ct = default)
    {
        var back = returnUrl ?? "/" + nav.ToBaseRelativePath(nav.Uri);
        nav.NavigateTo($"/culture?culture={Uri.EscapeDataString(locale)}&returnUrl={Uri.EscapeDataString(back)}", forceLoad: true);
        return Task.CompletedTask;
    }
}

/// <summary>The dark-mode choice, kept through <see cref="IStorageBackend"/>.</summary>
public sealed class WebThemeProvider(IStorageBackend storage) : IThemeProvider
{
    private const string Key = "cyvidex.darkMode";

    public bool IsDarkMode { get; private set; }
    public event Action? Changed;

    public async Task InitializeAsync()
    {
        var dark = await storage.GetAsync(Key) == "true";
        if (dark != IsDarkMode)
        {
            IsDarkMode = dark;
            Changed?.Invoke();
        }
    }

    public async Task SetDarkModeAsync(bool isDarkMode)
    {
        IsDarkMode = isDarkMode;
        await storage.SetAsync(Key, isDarkMode ? "true" : "false");
        Changed?.Invoke();
    }
}

/// <summary>Browser local storage (protected); while it can't be reached (prerender) the circuit's memory answers.</summary>
public sealed class BrowserStorageBackend(ProtectedLocalStorage storage) : IStorageBackend
{
    private readonly Dictionary<string, string?> _memory = new();

    public async Task<string?> GetAsync(string key, CancellationToken ct = default)
    {
        try
        {
            var stored = await storage.GetAsync<string>(key);
            return stored.Success ? stored.Value : _memory.GetValueOrDefault(key);
        }
        catch (Exception ex) when (ex is InvalidOperationException or JSException or JSDisconnectedException or TaskCanceledException)
        {
            return _memory.GetValueOrDefault(key);
        }
    }

    public async Task SetAsync(string key, string? value, CancellationToken ct = default)
    {
        _memory[key] = value;
        try
        {
            if (value is null)
            {
                await storage.DeleteAsync(key);
            }
            else
            {
                await storage.SetAsync(key, value);
            }
        }
        catch (Exception ex) when (ex is InvalidOperationException or JSException or JSDisconnectedException or TaskCanceledException)
        {
            // Not reachable yet; the circuit's memory keeps it.
        }
    }
}
