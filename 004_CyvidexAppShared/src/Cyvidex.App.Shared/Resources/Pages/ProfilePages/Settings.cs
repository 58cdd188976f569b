namespace Cyvidex.App.Shared.Resources.Pages.ProfilePages;

/// <summary>
/// Compile-only marker for Settings localized resources.
/// </summary>
public sealed class Settings;
