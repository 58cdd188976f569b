namespace Cyvidex.App.Shared.Resources.Pages.GymPages;

/// <summary>
/// Compile-only marker for GymDetail localized resources.
/// </summary>
public sealed class GymDetail;
