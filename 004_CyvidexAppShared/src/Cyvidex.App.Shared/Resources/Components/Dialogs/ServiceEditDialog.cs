namespace Cyvidex.App.Shared.Resources.Components.Dialogs;

/// <summary>
/// Compile-only marker for ServiceEditDialog localized resources.
/// </summary>
public sealed class ServiceEditDialog;
