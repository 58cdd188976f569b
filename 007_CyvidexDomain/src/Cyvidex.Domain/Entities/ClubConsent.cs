/*
 * Records that a member granted one consent type in an organization and when.
 */
using Cyvidex.Domain.Common;
using Cyvidex.Domain.Enums;

namespace Cyvidex.Domain.Entities;

/// <summary>A club member's acknowledgement of one club consent (Code of Conduct or media).</summary>
public class ClubConsent : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid OrganizationId { get; set; }
    public Guid MemberUserId { get; set; }
    public ClubConsentType ConsentType { get; set; }
    /// <summary>
    /// Kept apart from CreatedAt, so the grant time need not equal the row's creation time.
    /// </summary>
    public DateTimeOffset GrantedAt { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
