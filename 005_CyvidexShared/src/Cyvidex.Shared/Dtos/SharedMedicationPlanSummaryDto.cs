/*
 * Summary record of a medication plan with its owner, header details, entry count and a share
 * permission.
 */
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

public record SharedMedicationPlanSummaryDto(
    Guid PlanId,
    Guid OwnerUserId,
    string OwnerDisplayName,
    string Name,
    string? IssuingPractitionerName,
    string? BmpVersion,
    DateTimeOffset? IssuedAt,
    int EntryCount,
    PlanSharePermission Permission);
