namespace Cyvidex.App.Shared.Resources.Components.Dialogs;

/// <summary>
/// Compile-only marker for MedicalNoteEditDialog localized resources.
/// </summary>
public sealed class MedicalNoteEditDialog;
