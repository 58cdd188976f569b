namespace Cyvidex.App.Shared.Resources.Pages.Gym;

/// <summary>
/// Compile-only marker for TrainerDetail localized resources.
/// </summary>
public sealed class TrainerDetail;
