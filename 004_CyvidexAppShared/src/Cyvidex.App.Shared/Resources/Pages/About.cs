namespace Cyvidex.App.Shared.Resources.Pages;

/// <summary>
/// Compile-only marker for About localized resources.
/// </summary>
public sealed class About;
