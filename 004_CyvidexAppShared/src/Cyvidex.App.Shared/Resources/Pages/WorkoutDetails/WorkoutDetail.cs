namespace Cyvidex.App.Shared.Resources.Pages.WorkoutDetails;

/// <summary>
/// Compile-only marker for WorkoutDetail localized resources.
/// </summary>
public sealed class WorkoutDetail;
