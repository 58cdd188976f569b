namespace Cyvidex.App.Shared.Resources.Pages.Exercises;

/// <summary>
/// Compile-only marker for Exercises localized resources.
/// </summary>
public sealed class Exercises;
