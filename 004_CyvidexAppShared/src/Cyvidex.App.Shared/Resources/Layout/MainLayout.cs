namespace Cyvidex.App.Shared.Resources.Layout;

/// <summary>
/// Compile-only marker for MainLayout localized resources.
/// </summary>
public sealed class MainLayout;
