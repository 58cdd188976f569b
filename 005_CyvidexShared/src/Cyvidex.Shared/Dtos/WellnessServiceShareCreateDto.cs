/*
 * Names a user or an organization to share a wellness service with; both ids are nullable, and
 * Permission defaults to Read.
 */
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

public record WellnessServiceShareCreateDto(
    Guid? SharedWithUserId,
    Guid? SharedWithOrganizationId,
    PlanSharePermission Permission = PlanSharePermission.Read);
