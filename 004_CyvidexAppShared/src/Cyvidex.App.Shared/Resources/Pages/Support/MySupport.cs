namespace Cyvidex.App.Shared.Resources.Pages.Support;

/// <summary>
/// Compile-only marker for MySupport localized resources.
/// </summary>
public sealed class MySupport;
