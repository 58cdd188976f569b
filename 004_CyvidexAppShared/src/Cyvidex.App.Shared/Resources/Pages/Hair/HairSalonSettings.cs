namespace Cyvidex.App.Shared.Resources.Pages.Hair;

/// <summary>
/// Compile-only marker for HairSalonSettings localized resources.
/// </summary>
public sealed class HairSalonSettings;
