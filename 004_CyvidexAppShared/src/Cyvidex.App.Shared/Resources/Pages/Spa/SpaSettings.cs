namespace Cyvidex.App.Shared.Resources.Pages.Spa;

/// <summary>
/// Compile-only marker for SpaSettings localized resources.
/// </summary>
public sealed class SpaSettings;
