namespace Cyvidex.App.Shared.Resources.Components.Dialogs;

/// <summary>
/// Compile-only marker for InsuranceClaimEditDialog localized resources.
/// </summary>
public sealed class InsuranceClaimEditDialog;
