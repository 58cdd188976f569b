namespace Cyvidex.App.Shared.Resources.Components;

/// <summary>
/// Compile-only marker for AdminScheduleView localized resources.
/// </summary>
public sealed class AdminScheduleView;
