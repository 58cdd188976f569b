namespace Cyvidex.App.Shared.Resources.Pages.Gym;

/// <summary>
/// Compile-only marker for GymSettings localized resources.
/// </summary>
public sealed class GymSettings;
