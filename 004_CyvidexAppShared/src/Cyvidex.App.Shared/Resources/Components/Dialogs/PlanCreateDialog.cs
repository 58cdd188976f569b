namespace Cyvidex.App.Shared.Resources.Components.Dialogs;

/// <summary>
/// Compile-only marker for PlanCreateDialog localized resources.
/// </summary>
public sealed class PlanCreateDialog;
