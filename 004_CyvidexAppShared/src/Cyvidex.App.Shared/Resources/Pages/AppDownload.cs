namespace Cyvidex.App.Shared.Resources.Pages;

/// <summary>
/// Compile-only marker for AppDownload localized resources.
/// </summary>
public sealed class AppDownload;
