namespace Cyvidex.App.Shared.Resources.Pages;

/// <summary>
/// Compile-only marker for Gyms localized resources.
/// </summary>
public sealed class Gyms;
