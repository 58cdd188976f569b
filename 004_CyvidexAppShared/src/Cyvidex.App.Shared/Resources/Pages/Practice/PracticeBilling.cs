namespace Cyvidex.App.Shared.Resources.Pages.Practice;

/// <summary>
/// Compile-only marker for PracticeBilling localized resources.
/// </summary>
public sealed class PracticeBilling;
