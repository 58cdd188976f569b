namespace Cyvidex.App.Shared.Resources.Components;

/// <summary>
/// Compile-only marker for PracticeGuard localized resources.
/// </summary>
public sealed class PracticeGuard;
