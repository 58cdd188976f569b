namespace Cyvidex.App.Shared.Resources.Components;

/// <summary>
/// Compile-only marker for HairSalonAdminGuard localized resources.
/// </summary>
public sealed class HairSalonAdminGuard;
