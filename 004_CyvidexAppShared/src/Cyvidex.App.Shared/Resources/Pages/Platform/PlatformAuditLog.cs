namespace Cyvidex.App.Shared.Resources.Pages.Platform;

/// <summary>
/// Compile-only marker for PlatformAuditLog localized resources.
/// </summary>
public sealed class PlatformAuditLog;
