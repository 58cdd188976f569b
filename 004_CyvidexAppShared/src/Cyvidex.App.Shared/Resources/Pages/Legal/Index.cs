namespace Cyvidex.App.Shared.Resources.Pages.Legal;

/// <summary>
/// Compile-only marker for Index localized resources.
/// </summary>
public sealed class Index;
