namespace Cyvidex.App.Shared.Resources.Pages.Platform;

/// <summary>
/// Compile-only marker for SupportDetail localized resources.
/// </summary>
public sealed class SupportDetail;
