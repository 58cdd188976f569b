/*
 * Holds one member's spa intake at one organization, keyed by OrganizationId and MemberUserId: a
 * birth date, skin type, allergy and preference notes, and an emergency contact.
 */
using Cyvidex.Domain.Common;
using Cyvidex.Domain.Enums;

namespace Cyvidex.Domain.Entities;

/// <summary>A member's spa intake profile within one spa organization.</summary>
public class SpaIntakeProfile : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid OrganizationId { get; set; }
    public Guid MemberUserId { get; set; }
    public DateOnly? DateOfBirth { get; set; }
    /// <summary>
    /// A nullable enum, so a profile can leave the skin type unset; every intake field here is
    /// nullable.
    /// </summary>
    public SkinType? SkinType { get; set; }
    public string? AllergiesNote { get; set; }
    public string? PreferencesNote { get; set; }
    public string? EmergencyContactName { get; set; }
    public string? EmergencyContactPhone { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
