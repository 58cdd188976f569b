namespace Cyvidex.App.Shared.Resources.Components.Site;

/// <summary>
/// Compile-only marker for SiteEditor localized resources.
/// </summary>
public sealed class SiteEditor;
