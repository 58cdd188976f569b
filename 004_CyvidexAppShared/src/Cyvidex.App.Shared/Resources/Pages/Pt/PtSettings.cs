namespace Cyvidex.App.Shared.Resources.Pages.Pt;

/// <summary>
/// Compile-only marker for PtSettings localized resources.
/// </summary>
public sealed class PtSettings;
