namespace Cyvidex.Domain.Enums;

/// <summary>
/// Ticket states, where WaitingForCustomer sits last at four, after Closed.
/// </summary>
public enum SupportTicketStatus
{
    Open,
    InProgress,
    Resolved,
    Closed,
    WaitingForCustomer,
}
