namespace Cyvidex.App.Shared.Resources.Pages.Staff;

/// <summary>
/// Compile-only marker for StaffServices localized resources.
/// </summary>
public sealed class StaffServices;
