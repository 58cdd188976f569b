namespace Cyvidex.App.Shared.Resources.Components.Onboarding;

/// <summary>
/// Compile-only marker for OnboardingWizardShell localized resources.
/// </summary>
public sealed class OnboardingWizardShell;
