namespace Cyvidex.App.Shared.Resources.Components.Dialogs;

/// <summary>
/// Compile-only marker for BmpScanUploadDialog localized resources.
/// </summary>
public sealed class BmpScanUploadDialog;
