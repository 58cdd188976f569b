namespace Cyvidex.App.Shared.Resources.Pages.Gym;

/// <summary>
/// Compile-only marker for GymPlans localized resources.
/// </summary>
public sealed class GymPlans;
