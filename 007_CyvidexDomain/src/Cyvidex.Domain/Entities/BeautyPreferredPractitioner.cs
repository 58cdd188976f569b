/*
 * Links a member to a preferred practitioner within one organization, as a row with audit and
 * soft-delete fields.
 */
using Cyvidex.Domain.Common;

namespace Cyvidex.Domain.Entities;

/// <summary>The practitioner a member prefers at a beauty / medical spa.</summary>
public class BeautyPreferredPractitioner : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid OrganizationId { get; set; }
    /// <summary>
    /// Member and practitioner are both plain user ids; no navigation properties are declared.
    /// </summary>
    public Guid MemberUserId { get; set; }
    public Guid PractitionerUserId { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
