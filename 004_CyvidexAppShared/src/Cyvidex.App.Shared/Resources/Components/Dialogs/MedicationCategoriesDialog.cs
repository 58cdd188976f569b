namespace Cyvidex.App.Shared.Resources.Components.Dialogs;

/// <summary>
/// Compile-only marker for MedicationCategoriesDialog localized resources.
/// </summary>
public sealed class MedicationCategoriesDialog;
