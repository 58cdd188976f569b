namespace Cyvidex.App.Shared.Resources.Components.Dialogs;

/// <summary>
/// Compile-only marker for BmpScanCameraDialog localized resources.
/// </summary>
public sealed class BmpScanCameraDialog;
