namespace Cyvidex.App.Shared.Resources.Pages;

/// <summary>
/// Compile-only marker for TrainingPlans localized resources.
/// </summary>
public sealed class TrainingPlans;
