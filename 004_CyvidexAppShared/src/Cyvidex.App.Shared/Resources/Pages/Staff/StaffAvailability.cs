namespace Cyvidex.App.Shared.Resources.Pages.Staff;

/// <summary>
/// Compile-only marker for StaffAvailability localized resources.
/// </summary>
public sealed class StaffAvailability;
