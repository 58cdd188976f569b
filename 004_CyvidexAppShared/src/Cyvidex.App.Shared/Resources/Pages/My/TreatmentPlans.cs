namespace Cyvidex.App.Shared.Resources.Pages.My;

/// <summary>
/// Compile-only marker for TreatmentPlans localized resources.
/// </summary>
public sealed class TreatmentPlans;
