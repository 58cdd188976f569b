namespace Cyvidex.App.Shared.Resources.Components;

/// <summary>
/// Compile-only marker for ClubGuard localized resources.
/// </summary>
public sealed class ClubGuard;
