namespace Cyvidex.App.Shared.Resources.Components.Dialogs;

/// <summary>
/// Compile-only marker for ServiceAddOnsDialog localized resources.
/// </summary>
public sealed class ServiceAddOnsDialog;
