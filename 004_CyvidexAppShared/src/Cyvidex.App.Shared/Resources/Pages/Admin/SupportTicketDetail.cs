namespace Cyvidex.App.Shared.Resources.Pages.Admin;

/// <summary>
/// Compile-only marker for SupportTicketDetail localized resources.
/// </summary>
public sealed class SupportTicketDetail;
