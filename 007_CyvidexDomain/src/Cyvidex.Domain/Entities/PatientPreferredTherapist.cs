/*
 * Pairs a patient with a therapist at one organization using three ids. Both people are user ids,
 * told apart only by the property that holds them.
 */
using Cyvidex.Domain.Common;

namespace Cyvidex.Domain.Entities;

/// <summary>The therapist a patient prefers at a practice.</summary>
public class PatientPreferredTherapist : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid OrganizationId { get; set; }
    public Guid PatientUserId { get; set; }
    public Guid TherapistUserId { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
