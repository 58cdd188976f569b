namespace Cyvidex.App.Shared.Resources.Pages.Staff;

/// <summary>
/// Compile-only marker for StaffClientDetail localized resources.
/// </summary>
public sealed class StaffClientDetail;
