/*
 * Links a member to a preferred coach within one organization through three plain Guid ids, with
 * no navigation properties, so loading the coach or the member takes a separate lookup.
 */
using Cyvidex.Domain.Common;

namespace Cyvidex.Domain.Entities;

/// <summary>The coach a member prefers at a club.</summary>
public class ClubPreferredCoach : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid OrganizationId { get; set; }
    public Guid MemberUserId { get; set; }
    public Guid CoachUserId { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
