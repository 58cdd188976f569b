namespace Cyvidex.App.Shared.Resources.Components.Dialogs;

/// <summary>
/// Compile-only marker for MedicationPlanShareDialog localized resources.
/// </summary>
public sealed class MedicationPlanShareDialog;
