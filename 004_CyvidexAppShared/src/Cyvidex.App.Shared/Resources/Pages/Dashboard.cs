namespace Cyvidex.App.Shared.Resources.Pages;

/// <summary>
/// Compile-only marker for Dashboard localized resources.
/// </summary>
public sealed class Dashboard;
