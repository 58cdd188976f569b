namespace Cyvidex.App.Shared.Resources.Components.Admin;

/// <summary>
/// Compile-only marker for OrgPricing localized resources.
/// </summary>
public sealed class OrgPricing;
