namespace Cyvidex.App.Shared.Resources.Pages.Practice;

/// <summary>
/// Compile-only marker for PracticePatients localized resources.
/// </summary>
public sealed class PracticePatients;
