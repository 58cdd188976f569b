namespace Cyvidex.App.Shared.Resources.Pages.Gym;

/// <summary>
/// Compile-only marker for SupportTicketDetail localized resources.
/// </summary>
public sealed class SupportTicketDetail;
