namespace Cyvidex.App.Shared.Resources.Components.Dialogs;

/// <summary>
/// Compile-only marker for TreatmentPlanEditDialog localized resources.
/// </summary>
public sealed class TreatmentPlanEditDialog;
