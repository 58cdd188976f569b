namespace Cyvidex.App.Shared.Resources.Pages;

/// <summary>
/// Compile-only marker for Discover localized resources.
/// </summary>
public sealed class Discover;
