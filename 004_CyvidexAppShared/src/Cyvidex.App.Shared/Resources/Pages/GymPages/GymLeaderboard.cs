namespace Cyvidex.App.Shared.Resources.Pages.GymPages;

/// <summary>
/// Compile-only marker for GymLeaderboard localized resources.
/// </summary>
public sealed class GymLeaderboard;
