using Cyvidex.Domain.Common;
using Cyvidex.Domain.Enums;

namespace Cyvidex.Domain.Entities;

/// <summary>A support request raised by a user, handled by an organization or the platform, with a running ticket number.</summary>
public class SupportTicket : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public int TicketNumber { get; set; }
    public Guid RequesterUserId { get; set; }
    public Guid? OrganizationId { get; set; }
    public string Subject { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public SupportTicketStatus Status { get; set; }
    public SupportTicketPriority Priority { get; set; }
    public Guid? AssignedToUserId { get; set; }
    public SupportTicketHandler HandledBy { get; set; }
    public bool IsEscalated { get; set; }

    /// <summary>The organization that escalated the ticket to the platform, if any.</summary>
    public Guid? EscalatedFromOrgId { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
    public byte[] RowVersion { get; set; } = null!;
}
