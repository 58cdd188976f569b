/*
 * Immutable record holding the values for a claim update; service code and currency are required,
 * every other field may be null, and the treatment plan id defaults to null.
 */
using System;
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

public record InsuranceClaimUpdateDto(
    string? ClaimReference,
    string ServiceCode,
    int? AmountCents,
    string Currency,
    DateTimeOffset? ServiceDate,
    DateTimeOffset? SubmittedAt,
    DateTimeOffset? ResolvedAt,
    InsuranceClaimStatus? Status,
    string? Notes,
    Guid? TreatmentPlanId = null);
