namespace Cyvidex.App.Shared.Resources.Pages.WorkoutDetails;

/// <summary>
/// Compile-only marker for WorkoutSummary localized resources.
/// </summary>
public sealed class WorkoutSummary;
