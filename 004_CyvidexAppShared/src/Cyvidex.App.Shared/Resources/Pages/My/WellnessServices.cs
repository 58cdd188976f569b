namespace Cyvidex.App.Shared.Resources.Pages.My;

/// <summary>
/// Compile-only marker for WellnessServices localized resources.
/// </summary>
public sealed class WellnessServices;
