namespace Cyvidex.App.Shared.Resources.Pages;

/// <summary>
/// Compile-only marker for Signup localized resources.
/// </summary>
public sealed class Signup;
