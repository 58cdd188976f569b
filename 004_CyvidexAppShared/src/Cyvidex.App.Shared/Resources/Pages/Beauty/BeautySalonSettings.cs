namespace Cyvidex.App.Shared.Resources.Pages.Beauty;

/// <summary>
/// Compile-only marker for BeautySalonSettings localized resources.
/// </summary>
public sealed class BeautySalonSettings;
