/*
 * Describes one plan shared with another user, with its permission and creation time.
 */
using System;
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

public record PlanShareDto(
    Guid Id,
    PlanType PlanType,
    Guid PlanId,
    Guid SharedWithUserId,
    PlanSharePermission Permission,
    DateTimeOffset CreatedAt);
