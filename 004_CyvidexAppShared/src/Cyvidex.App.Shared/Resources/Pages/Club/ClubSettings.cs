namespace Cyvidex.App.Shared.Resources.Pages.Club;

/// <summary>
/// Compile-only marker for ClubSettings localized resources.
/// </summary>
public sealed class ClubSettings;
