namespace Cyvidex.App.Shared.Resources.Components.Dialogs;

/// <summary>
/// Compile-only marker for PatientProfileEditDialog localized resources.
/// </summary>
public sealed class PatientProfileEditDialog;
