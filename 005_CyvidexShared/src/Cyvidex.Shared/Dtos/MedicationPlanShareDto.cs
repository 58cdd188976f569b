/*
 * Record of one medication plan share with an optional user and an optional organization, each
 * with a display name, plus the permission granted.
 */
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

public record MedicationPlanShareDto(
    Guid Id,
    Guid MedicationPlanId,
    Guid? SharedWithUserId,
    string? SharedWithUserDisplayName,
    Guid? SharedWithOrganizationId,
    string? SharedWithOrganizationName,
    PlanSharePermission Permission);
