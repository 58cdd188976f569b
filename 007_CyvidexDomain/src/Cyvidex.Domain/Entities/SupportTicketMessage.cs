using Cyvidex.Domain.Common;

namespace Cyvidex.Domain.Entities;

/// <summary>One message in a <see cref="SupportTicket" /> thread; internal messages are shown to handlers only.</summary>
public class SupportTicketMessage : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid SupportTicketId { get; set; }
    public Guid AuthorUserId { get; set; }
    public string Body { get; set; } = string.Empty;
    public bool IsInternal { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
