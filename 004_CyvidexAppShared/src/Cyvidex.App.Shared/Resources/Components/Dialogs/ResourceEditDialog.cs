namespace Cyvidex.App.Shared.Resources.Components.Dialogs;

/// <summary>
/// Compile-only marker for ResourceEditDialog localized resources.
/// </summary>
public sealed class ResourceEditDialog;
