namespace Cyvidex.App.Shared.Resources.Components;

/// <summary>
/// Compile-only marker for StaffSurfaceGuard localized resources.
/// </summary>
public sealed class StaffSurfaceGuard;
