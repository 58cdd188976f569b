namespace Cyvidex.App.Shared.Resources.Components;

/// <summary>
/// Compile-only marker for TrainerGuard localized resources.
/// </summary>
public sealed class TrainerGuard;
