/*
 * Two value-compared records describe insurance claims: a read shape with display names,
 * submit/resolve times and status, and a create shape lacking those and the id.
 */
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

/// <summary>
/// Amounts are whole cents in an int beside a currency string, so 12.50 is 1250.
/// </summary>
public record InsuranceClaimDto(
    Guid Id,
    Guid PatientUserId,
    string PatientDisplayName,
    Guid? TreatmentPlanId,
    string? TreatmentPlanTitle,
    string CarrierName,
    string CarrierMemberId,
    string ClaimReference,
    string ServiceCode,
    int AmountCents,
    string Currency,
    DateTimeOffset ServiceDate,
    DateTimeOffset? SubmittedAt,
    DateTimeOffset? ResolvedAt,
    InsuranceClaimStatus Status,
    string? Notes);

/// <summary>
/// A null TreatmentPlanId leaves the claim unlinked to any plan.
/// </summary>
public record InsuranceClaimCreateDto(
    Guid PatientUserId,
    Guid? TreatmentPlanId,
    string CarrierName,
    string CarrierMemberId,
    string ClaimReference,
    string ServiceCode,
    int AmountCents,
    string Currency,
    DateTimeOffset ServiceDate,
    string? Notes);
