namespace Cyvidex.App.Shared.Resources.Components;

/// <summary>
/// Compile-only marker for GymGuard localized resources.
/// </summary>
public sealed class GymGuard;
