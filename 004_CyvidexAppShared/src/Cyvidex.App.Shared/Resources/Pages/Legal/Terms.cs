namespace Cyvidex.App.Shared.Resources.Pages.Legal;

/// <summary>
/// Compile-only marker for Terms localized resources.
/// </summary>
public sealed class Terms;
