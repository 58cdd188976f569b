namespace Cyvidex.App.Shared.Resources.Pages.Legal;

/// <summary>
/// Compile-only marker for Privacy localized resources.
/// </summary>
public sealed class Privacy;
