namespace Cyvidex.App.Shared.Resources.Layout;

/// <summary>
/// Compile-only marker for AppNav localized resources.
/// </summary>
public sealed class AppNav;
