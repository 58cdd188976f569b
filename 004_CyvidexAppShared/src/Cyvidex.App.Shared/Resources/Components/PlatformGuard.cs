namespace Cyvidex.App.Shared.Resources.Components;

/// <summary>
/// Compile-only marker for PlatformGuard localized resources.
/// </summary>
public sealed class PlatformGuard;
