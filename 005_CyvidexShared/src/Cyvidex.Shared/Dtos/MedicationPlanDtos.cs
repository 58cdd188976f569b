/*
 * Defines the input for sharing a medication plan with a user or an organization; both targets are
 * nullable, and the permission defaults to Read when omitted.
 */
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

public record MedicationPlanShareCreateDto(
    Guid? SharedWithUserId,
    Guid? SharedWithOrganizationId,
    PlanSharePermission Permission = PlanSharePermission.Read
);
