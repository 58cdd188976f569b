namespace Cyvidex.App.Shared.Resources.Components;

/// <summary>
/// Compile-only marker for OnboardingBanner localized resources.
/// </summary>
public sealed class OnboardingBanner;
