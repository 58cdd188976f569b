/*
 * Joins a user to an organization with a role, a membership status and the time they joined.
 * Onboarding and leave are tracked only as nullable timestamps, so a null means that step has no
 * recorded time.
 */
using Cyvidex.Domain.Common;
using Cyvidex.Domain.Enums;

namespace Cyvidex.Domain.Entities;

/// <summary>A user's membership in an <see cref="Organization" />: role, status, joining / onboarding and a scheduled leave.</summary>
public class OrganizationMembership : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid UserId { get; set; }
    public Guid OrganizationId { get; set; }
    public OrgRole RoleInOrg { get; set; }
    public MembershipStatus Status { get; set; }
    public DateTimeOffset JoinedAt { get; set; }
    public DateTimeOffset? OnboardedAt { get; set; }
    /// <summary>
    /// A leave has two separate times, when it was scheduled and when it takes effect, so the
    /// effective time can lie later than the scheduling.
    /// </summary>
    public DateTimeOffset? LeaveScheduledAt { get; set; }
    public DateTimeOffset? LeaveEffectiveAt { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
