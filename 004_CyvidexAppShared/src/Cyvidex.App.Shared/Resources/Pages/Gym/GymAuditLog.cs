namespace Cyvidex.App.Shared.Resources.Pages.Gym;

/// <summary>
/// Compile-only marker for GymAuditLog localized resources.
/// </summary>
public sealed class GymAuditLog;
