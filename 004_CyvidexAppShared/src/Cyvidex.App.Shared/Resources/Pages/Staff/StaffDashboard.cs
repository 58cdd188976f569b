namespace Cyvidex.App.Shared.Resources.Pages.Staff;

/// <summary>
/// Compile-only marker for StaffDashboard localized resources.
/// </summary>
public sealed class StaffDashboard;
