namespace Cyvidex.App.Shared.Resources;

/// <summary>
/// Compile-only marker for MedicationEntryEditDialog localized resources.
/// </summary>
public sealed class MedicationEntryEditDialog;
