namespace Cyvidex.App.Shared.Resources.Pages.Admin;

/// <summary>
/// Compile-only marker for GymSettings localized resources.
/// </summary>
public sealed class GymSettings;
