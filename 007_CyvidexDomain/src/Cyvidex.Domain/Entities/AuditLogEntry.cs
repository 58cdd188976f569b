using Cyvidex.Domain.Common;

namespace Cyvidex.Domain.Entities;

/// <summary>One recorded action: who did what to which entity, in which organization, and when.</summary>
public class AuditLogEntry : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid? ActorUserId { get; set; }
    public Guid? OrganizationId { get; set; }
    public string Action { get; set; } = string.Empty;
    public string EntityType { get; set; } = string.Empty;
    public Guid? EntityId { get; set; }
    public string? Summary { get; set; }

    /// <summary>When the action happened, in UTC.</summary>
    public DateTime OccurredAt { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
