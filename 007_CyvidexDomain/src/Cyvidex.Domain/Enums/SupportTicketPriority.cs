namespace Cyvidex.Domain.Enums;

/// <summary>
/// Ticket priorities in ascending order, from Low at zero to Urgent at three.
/// </summary>
public enum SupportTicketPriority
{
    Low,
    Normal,
    High,
    Urgent,
}
