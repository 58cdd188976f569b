namespace Cyvidex.App.Shared.Resources.Pages.Staff;

/// <summary>
/// Compile-only marker for StaffSchedule localized resources.
/// </summary>
public sealed class StaffSchedule;
