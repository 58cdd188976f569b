namespace Cyvidex.App.Shared.Resources.Pages.Pt;

/// <summary>
/// Compile-only marker for PtClients localized resources.
/// </summary>
public sealed class PtClients;
