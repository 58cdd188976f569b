namespace Cyvidex.App.Shared.Resources.Components.Dialogs;

/// <summary>
/// Compile-only marker for ConnectGlucoseDialog localized resources.
/// </summary>
public sealed class ConnectGlucoseDialog;
