namespace Cyvidex.App.Shared.Resources.Pages.WorkoutDetails;

/// <summary>
/// Compile-only marker for TrainingPlanDetail localized resources.
/// </summary>
public sealed class TrainingPlanDetail;
