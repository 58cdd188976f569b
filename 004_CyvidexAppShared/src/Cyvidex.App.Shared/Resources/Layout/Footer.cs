namespace Cyvidex.App.Shared.Resources.Layout;

/// <summary>
/// Compile-only marker for Footer localized resources.
/// </summary>
public sealed class Footer;
