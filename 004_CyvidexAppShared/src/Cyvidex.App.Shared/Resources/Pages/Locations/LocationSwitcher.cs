namespace Cyvidex.App.Shared.Resources.Pages.Locations;

/// <summary>
/// Compile-only marker for LocationSwitcher localized resources.
/// </summary>
public sealed class LocationSwitcher;
