namespace Cyvidex.App.Shared.Resources.Pages;

/// <summary>
/// Compile-only marker for Onboarding localized resources.
/// </summary>
public sealed class Onboarding;
