namespace Cyvidex.App.Shared.Resources.Pages.Legal;

/// <summary>
/// Compile-only marker for SiteNotice localized resources.
/// </summary>
public sealed class SiteNotice;
