namespace Cyvidex.App.Shared.Localization;

/// <summary>
/// The app's active display language.
/// </summary>
public interface ILanguageProvider
{
    /// <summary>The active language, e.g. "en-GB".</summary>
    string CurrentLocale { get; }

    /// <summary>Every supported language.</summary>
    IReadOnlyList<string> SupportedLocales { get; }

    /// <summary>
    /// Switch the active language to <paramref name="locale"/>.
    /// </summary>
    /// <param name="returnUrl">The route to come back to after the switch.</param>
    Task SetLocaleAsync(string locale, string? returnUrl = null, CancellationToken ct = default);
}
