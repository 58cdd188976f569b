namespace Cyvidex.App.Shared.Resources.Pages.OnboardingKind;

/// <summary>
/// Compile-only marker for OnboardingPages localized resources.
/// </summary>
public sealed class OnboardingPages;
