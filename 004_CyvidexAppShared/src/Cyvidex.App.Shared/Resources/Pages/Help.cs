namespace Cyvidex.App.Shared.Resources.Pages;

/// <summary>
/// Compile-only marker for Help localized resources.
/// </summary>
public sealed class Help;
