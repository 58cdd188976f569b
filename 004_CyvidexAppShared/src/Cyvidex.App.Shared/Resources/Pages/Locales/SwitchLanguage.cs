namespace Cyvidex.App.Shared.Resources.Pages.Locales;

/// <summary>
/// Compile-only marker for SwitchLanguage localized resources.
/// </summary>
public sealed class SwitchLanguage;
