namespace Cyvidex.App.Shared.Resources.Pages.Club;

/// <summary>
/// Compile-only marker for ClubMembers localized resources.
/// </summary>
public sealed class ClubMembers;
