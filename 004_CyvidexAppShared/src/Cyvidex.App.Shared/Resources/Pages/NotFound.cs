namespace Cyvidex.App.Shared.Resources.Pages;

/// <summary>
/// Compile-only marker for NotFound localized resources.
/// </summary>
public sealed class NotFound;
