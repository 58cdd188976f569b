namespace Cyvidex.App.Shared.Localization;

/// <summary>
/// The app's language defaults.
/// </summary>
public static class LanguageProviderDefaults
{
    /// <summary>
    /// Also the first entry of SupportedLocales; keep the two in step.
    /// </summary>
    public const string DefaultLocale = "en";

    /// <summary>
    /// Locales the app ships translations for.
    /// </summary>
    public static readonly IReadOnlyList<string> SupportedLocales = ["en", "de"];
}
