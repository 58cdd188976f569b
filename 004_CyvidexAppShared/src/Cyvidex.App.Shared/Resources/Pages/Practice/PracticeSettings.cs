namespace Cyvidex.App.Shared.Resources.Pages.Practice;

/// <summary>
/// Compile-only marker for PracticeSettings localized resources.
/// </summary>
public sealed class PracticeSettings;
