namespace Cyvidex.App.Shared.Resources.Pages.My;

/// <summary>
/// Compile-only marker for InsuranceClaims localized resources.
/// </summary>
public sealed class InsuranceClaims;
