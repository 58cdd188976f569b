/*
 * Records when a member acknowledged a gym's waiver, keyed by OrganizationId and MemberUserId.
 * GrantedAt holds the time of acknowledgement, apart from the CreatedAt audit field.
 */
using Cyvidex.Domain.Common;

namespace Cyvidex.Domain.Entities;

/// <summary>A member's acknowledgement of a gym's intake waiver.</summary>
public class GymConsent : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid OrganizationId { get; set; }
    public Guid MemberUserId { get; set; }
    public DateTimeOffset GrantedAt { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
