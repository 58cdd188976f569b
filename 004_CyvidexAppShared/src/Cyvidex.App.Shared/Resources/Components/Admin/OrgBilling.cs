namespace Cyvidex.App.Shared.Resources.Components.Admin;

/// <summary>
/// Compile-only marker for OrgBilling localized resources.
/// </summary>
public sealed class OrgBilling;
