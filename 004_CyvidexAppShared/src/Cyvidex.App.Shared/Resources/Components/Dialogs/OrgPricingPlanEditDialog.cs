namespace Cyvidex.App.Shared.Resources.Components.Dialogs;

/// <summary>
/// Compile-only marker for OrgPricingPlanEditDialog localized resources.
/// </summary>
public sealed class OrgPricingPlanEditDialog;
