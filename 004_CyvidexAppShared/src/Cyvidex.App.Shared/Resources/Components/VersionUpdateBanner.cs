namespace Cyvidex.App.Shared.Resources.Components;

/// <summary>
/// Compile-only marker for VersionUpdateBanner localized resources.
/// </summary>
public sealed class VersionUpdateBanner;
