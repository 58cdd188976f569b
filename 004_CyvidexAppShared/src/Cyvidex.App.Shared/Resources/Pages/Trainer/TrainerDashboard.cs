namespace Cyvidex.App.Shared.Resources.Pages.Trainer;

/// <summary>
/// Compile-only marker for TrainerDashboard localized resources.
/// </summary>
public sealed class TrainerDashboard;
