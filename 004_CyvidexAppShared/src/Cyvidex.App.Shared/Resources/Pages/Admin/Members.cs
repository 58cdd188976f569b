namespace Cyvidex.App.Shared.Resources.Pages.Admin;

/// <summary>
/// Compile-only marker for Members localized resources.
/// </summary>
public sealed class Members;
