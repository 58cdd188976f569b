namespace Cyvidex.App.Shared.Resources.Pages.Platform;

/// <summary>
/// Compile-only marker for PlatformAnalytics localized resources.
/// </summary>
public sealed class PlatformAnalytics;
