namespace Cyvidex.App.Shared.Resources.Pages.Exercises;

/// <summary>
/// Compile-only marker for ExerciseDetail localized resources.
/// </summary>
public sealed class ExerciseDetail;
