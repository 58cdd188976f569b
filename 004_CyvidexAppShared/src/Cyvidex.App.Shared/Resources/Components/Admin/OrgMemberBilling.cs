namespace Cyvidex.App.Shared.Resources.Components.Admin;

/// <summary>
/// Compile-only marker for OrgMemberBilling localized resources.
/// </summary>
public sealed class OrgMemberBilling;
