namespace Cyvidex.App.Shared.Resources.Components.Admin;

/// <summary>
/// Compile-only marker for OrgPayments localized resources.
/// </summary>
public sealed class OrgPayments;
