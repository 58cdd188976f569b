namespace Cyvidex.App.Shared.Resources.Components;

/// <summary>
/// Compile-only marker for SpaAdminGuard localized resources.
/// </summary>
public sealed class SpaAdminGuard;
