namespace Cyvidex.App.Shared.Resources.Pages.Admin;

/// <summary>
/// Compile-only marker for AdminAuditLog localized resources.
/// </summary>
public sealed class AdminAuditLog;
