/*
 * Records one insurance claim that a practice (OrganizationId) files for a patient, naming the
 * carrier, the patient's member id with that carrier, a claim reference and a service code.
 * ServiceDate is required, while SubmittedAt and ResolvedAt are nullable, so a claim can be stored
 * before it is submitted or resolved. Status holds its state.
 */
using Cyvidex.Domain.Common;
using Cyvidex.Domain.Enums;

namespace Cyvidex.Domain.Entities;

/// <summary>An insurance claim a practice files for a patient, optionally tied to a <see cref="TreatmentPlan" />.</summary>
public class InsuranceClaim : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid OrganizationId { get; set; }
    public Guid PatientUserId { get; set; }
    /// <summary>
    /// Nullable, so a claim need not belong to a treatment plan.
    /// </summary>
    public Guid? TreatmentPlanId { get; set; }
    public string CarrierName { get; set; } = string.Empty;
    public string CarrierMemberId { get; set; } = string.Empty;
    public string ClaimReference { get; set; } = string.Empty;
    public string ServiceCode { get; set; } = string.Empty;
    /// <summary>
    /// Minor units: 8450 with Currency "EUR" is 84.50 EUR.
    /// </summary>
    public int AmountCents { get; set; }
    public string Currency { get; set; } = string.Empty;
    public DateTimeOffset ServiceDate { get; set; }
    public DateTimeOffset? SubmittedAt { get; set; }
    public DateTimeOffset? ResolvedAt { get; set; }
    public InsuranceClaimStatus Status { get; set; }
    public string? Notes { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
