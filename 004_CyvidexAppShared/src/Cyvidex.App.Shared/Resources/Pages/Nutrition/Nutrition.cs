namespace Cyvidex.App.Shared.Resources.Pages.Nutrition;

/// <summary>
/// Compile-only marker for Nutrition localized resources.
/// </summary>
public sealed class Nutrition;
