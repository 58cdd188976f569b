using Cyvidex.Domain.Common;
using Cyvidex.Domain.Enums;

namespace Cyvidex.Domain.Entities;

/// <summary>A member's signature of one hair-salon consent (treatment or patch test), tied to the consent text version (<see cref="SalonConsentVersions" />) it acknowledged.</summary>
public class HairConsent : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid OrganizationId { get; set; }
    public Guid MemberUserId { get; set; }
    public SalonConsentType ConsentType { get; set; }
    public string Version { get; set; } = string.Empty;
    public DateTimeOffset GrantedAt { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
