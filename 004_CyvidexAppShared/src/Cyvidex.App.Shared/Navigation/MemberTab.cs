namespace Cyvidex.App.Shared.Navigation;

/// <summary>
/// One entry of a member's primary tab bar — the task-oriented sub-surface navigation
/// (e.g. Account: Overview / Billing / Profile). The tab bar is data so growing a surface
/// is a data change, not a layout change.
/// </summary>
/// <param name="Href">Route the tab points at (app-relative).</param>
/// <param name="Icon"><see cref="MudBlazor.Icons.Material.Rounded"/> icon constant.</param>
/// <param name="LabelKey">Key of the tab's label text.</param>
/// <param name="ExactMatch">True when the tab is only active on its exact route.</param>
public readonly record struct MemberTab(string Href, string Icon, string LabelKey, bool ExactMatch = false);
