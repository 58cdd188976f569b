namespace Cyvidex.App.Shared.Resources.Components.Dialogs;

/// <summary>
/// Compile-only marker for ConfirmDialog localized resources.
/// </summary>
public sealed class ConfirmDialog;
