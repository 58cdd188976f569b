/*
 * Stores one user's medication plan, owned by OwnerUserId. Entries, categories and shares point to
 * it by MedicationPlanId. The practitioner, organization, version and issue fields are all
 * nullable, so a plan can exist without any issuer header.
 */
using Cyvidex.Domain.Common;

namespace Cyvidex.Domain.Entities;

/// <summary>A user's medication plan (German BMP) with the header data of the issuing practitioner.</summary>
public class MedicationPlan : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid OwnerUserId { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? Description { get; set; }
    public string? IssuingPractitionerName { get; set; }
    public string? IssuingOrganizationName { get; set; }
    public string? BmpVersion { get; set; }
    public DateTimeOffset? IssuedAt { get; set; }
    /// <summary>
    /// Nullable, so a plan can carry no scan time.
    /// </summary>
    public DateTimeOffset? LastScannedAt { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
