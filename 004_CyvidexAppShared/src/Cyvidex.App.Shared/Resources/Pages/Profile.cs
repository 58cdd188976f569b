namespace Cyvidex.App.Shared.Resources.Pages;

/// <summary>
/// Compile-only marker for Profile localized resources.
/// </summary>
public sealed class Profile;
