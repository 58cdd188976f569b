namespace Cyvidex.App.Shared.Resources.Pages.WorkoutDetails;

/// <summary>
/// Compile-only marker for StartWorkout localized resources.
/// </summary>
public sealed class StartWorkout;
