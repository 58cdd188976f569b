using Cyvidex.Domain.Common;
using Cyvidex.Domain.Enums;

namespace Cyvidex.Domain.Entities;

/// <summary>A grant by which a user shares their <see cref="MedicationPlan" /> with another user or an organization.</summary>
public class MedicationPlanShare : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid MedicationPlanId { get; set; }
    public Guid? SharedWithUserId { get; set; }
    public Guid? SharedWithOrganizationId { get; set; }
    public PlanSharePermission Permission { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
