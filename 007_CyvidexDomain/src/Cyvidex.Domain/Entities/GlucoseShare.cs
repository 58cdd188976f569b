using Cyvidex.Domain.Common;
using Cyvidex.Domain.Enums;

namespace Cyvidex.Domain.Entities;

/// <summary>A grant by which a user shares their glucose readings with another user or an organization.</summary>
public class GlucoseShare : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid OwnerUserId { get; set; }
    public Guid? SharedWithUserId { get; set; }
    public Guid? SharedWithOrganizationId { get; set; }
    public PlanSharePermission Permission { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
