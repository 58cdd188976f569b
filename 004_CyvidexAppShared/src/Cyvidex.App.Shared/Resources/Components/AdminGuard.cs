namespace Cyvidex.App.Shared.Resources.Components;

/// <summary>
/// Compile-only marker for AdminGuard localized resources.
/// </summary>
public sealed class AdminGuard;
