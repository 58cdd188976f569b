namespace Cyvidex.App.Shared.Resources.Pages.Staff;

/// <summary>
/// Compile-only marker for StaffClients localized resources.
/// </summary>
public sealed class StaffClients;
