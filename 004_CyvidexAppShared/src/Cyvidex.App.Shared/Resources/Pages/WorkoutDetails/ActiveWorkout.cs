namespace Cyvidex.App.Shared.Resources.Pages.WorkoutDetails;

/// <summary>
/// Compile-only marker for ActiveWorkout localized resources.
/// </summary>
public sealed class ActiveWorkout;
