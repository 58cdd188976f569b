namespace Cyvidex.App.Shared.Resources.Components.Dialogs;

/// <summary>
/// Compile-only marker for TreatmentSessionLogDialog localized resources.
/// </summary>
public sealed class TreatmentSessionLogDialog;
