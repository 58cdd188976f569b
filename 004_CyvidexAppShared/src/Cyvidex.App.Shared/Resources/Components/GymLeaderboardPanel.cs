namespace Cyvidex.App.Shared.Resources.Components;

/// <summary>
/// Compile-only marker for GymLeaderboardPanel localized resources.
/// </summary>
public sealed class GymLeaderboardPanel;
