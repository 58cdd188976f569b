namespace Cyvidex.App.Shared.Resources.Components.Dialogs;

/// <summary>
/// Compile-only marker for BmpScanConfirmDialog localized resources.
/// </summary>
public sealed class BmpScanConfirmDialog;
