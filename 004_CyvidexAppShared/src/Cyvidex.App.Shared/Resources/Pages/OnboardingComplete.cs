namespace Cyvidex.App.Shared.Resources.Pages;

/// <summary>
/// Compile-only marker for OnboardingComplete localized resources.
/// </summary>
public sealed class OnboardingComplete;
