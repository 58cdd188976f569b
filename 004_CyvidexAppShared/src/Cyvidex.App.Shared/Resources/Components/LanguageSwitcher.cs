namespace Cyvidex.App.Shared.Resources.Components;

/// <summary>
/// Compile-only marker for LanguageSwitcher localized resources.
/// </summary>
public sealed class LanguageSwitcher;
