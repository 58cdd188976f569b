namespace Cyvidex.App.Shared.Resources.Pages;

/// <summary>
/// Compile-only marker for DashboardEditor localized resources.
/// </summary>
public sealed class DashboardEditor;
