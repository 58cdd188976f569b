namespace Cyvidex.App.Shared.Resources.Components.Member;

/// <summary>
/// Compile-only marker for MemberOrgBilling localized resources.
/// </summary>
public sealed class MemberOrgBilling;
