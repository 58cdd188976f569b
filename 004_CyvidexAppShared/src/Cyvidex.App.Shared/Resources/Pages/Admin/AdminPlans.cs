namespace Cyvidex.App.Shared.Resources.Pages.Admin;

/// <summary>
/// Compile-only marker for AdminPlans localized resources.
/// </summary>
public sealed class AdminPlans;
