/*
 * Holds one member's intake data for one club, keyed by OrganizationId and MemberUserId. Every
 * detail field is nullable, so a profile can exist with none of them filled in.
 */
using Cyvidex.Domain.Common;

namespace Cyvidex.Domain.Entities;

/// <summary>A member's club intake profile within one club.</summary>
public class ClubMemberProfile : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid OrganizationId { get; set; }
    public Guid MemberUserId { get; set; }
    /// <summary>
    /// DateOnly stores the birth date with no time or offset, and it may be null.
    /// </summary>
    public DateOnly? DateOfBirth { get; set; }
    public string? EmergencyContactName { get; set; }
    public string? EmergencyContactPhone { get; set; }
    public string? InterestsOtherNote { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
