namespace Cyvidex.App.Shared.Resources.Components;

/// <summary>
/// Compile-only marker for PtAdminGuard localized resources.
/// </summary>
public sealed class PtAdminGuard;
