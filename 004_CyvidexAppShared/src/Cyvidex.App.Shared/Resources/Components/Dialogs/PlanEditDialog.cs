namespace Cyvidex.App.Shared.Resources.Components.Dialogs;

/// <summary>
/// Compile-only marker for PlanEditDialog localized resources.
/// </summary>
public sealed class PlanEditDialog;
