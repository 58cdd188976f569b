namespace Cyvidex.App.Shared.Resources.Pages;

/// <summary>
/// Compile-only marker for Workouts localized resources.
/// </summary>
public sealed class Workouts;
