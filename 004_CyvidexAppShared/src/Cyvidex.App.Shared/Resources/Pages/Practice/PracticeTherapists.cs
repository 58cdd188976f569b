namespace Cyvidex.App.Shared.Resources.Pages.Practice;

/// <summary>
/// Compile-only marker for PracticeTherapists localized resources.
/// </summary>
public sealed class PracticeTherapists;
