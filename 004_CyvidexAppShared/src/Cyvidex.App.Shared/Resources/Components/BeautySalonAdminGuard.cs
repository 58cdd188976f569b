namespace Cyvidex.App.Shared.Resources.Components;

/// <summary>
/// Compile-only marker for BeautySalonAdminGuard localized resources.
/// </summary>
public sealed class BeautySalonAdminGuard;
