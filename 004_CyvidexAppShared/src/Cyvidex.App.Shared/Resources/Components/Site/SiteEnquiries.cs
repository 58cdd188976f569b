namespace Cyvidex.App.Shared.Resources.Components.Site;

/// <summary>
/// Compile-only marker for SiteEnquiries localized resources.
/// </summary>
public sealed class SiteEnquiries;
