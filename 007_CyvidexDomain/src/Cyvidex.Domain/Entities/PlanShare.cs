/*
 * Shares one plan with one user. PlanType tells which kind of plan PlanId points to, because
 * PlanId alone carries no type.
 */
using Cyvidex.Domain.Common;
using Cyvidex.Domain.Enums;

namespace Cyvidex.Domain.Entities;

/// <summary>An explicit share of a training or nutrition plan with another user.</summary>
public class PlanShare : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public PlanType PlanType { get; set; }
    public Guid PlanId { get; set; }
    public Guid SharedWithUserId { get; set; }
    /// <summary>
    /// Gives, as a PlanSharePermission value, what the shared user may do with the plan.
    /// </summary>
    public PlanSharePermission Permission { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
