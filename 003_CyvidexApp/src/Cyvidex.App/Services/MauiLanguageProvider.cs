using System.Globalization;
using Cyvidex.App.Shared.Localization;
using Microsoft.AspNetCore.Components;
using Microsoft.Maui.Storage;

namespace Cyvidex.App.Services;

/// <summary>The locale is kept in <see cref="Preferences"/> under the key <c>MauiProgram</c> applies at start;
/// choosing one stores it, applies it and reloads the web view at the return URL.</summary>
public sealed class MauiLanguageProvider(NavigationManager nav) : ILanguageProvider
{
    private const string LocaleKey = "cyvidex.locale";

    public string CurrentLocale => Preferences.Default.Get(LocaleKey, LanguageProviderDefaults.DefaultLocale);
    public IReadOnlyList<string> SupportedLocales => LanguageProviderDefaults.SupportedLocales;

    public Task SetLocaleAsync(string locale, string? returnUrl = null, CancellationToken ct = default)
    {
        var culture = new CultureInfo(locale);
        Preferences.Default.Set(LocaleKey, locale);
        CultureInfo.DefaultThreadCurrentCulture = culture;
        CultureInfo.DefaultThreadCurrentUICulture = culture;
        CultureInfo.CurrentCulture = culture;
        CultureInfo.CurrentUICulture = culture;
        nav.NavigateTo(returnUrl ?? nav.Uri, forceLoad: true);
        return Task.CompletedTask;
    }
}
