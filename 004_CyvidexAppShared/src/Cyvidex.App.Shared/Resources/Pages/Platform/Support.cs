namespace Cyvidex.App.Shared.Resources.Pages.Platform;

/// <summary>
/// Compile-only marker for Support localized resources.
/// </summary>
public sealed class Support;
