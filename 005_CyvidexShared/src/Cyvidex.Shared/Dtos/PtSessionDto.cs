/*
 * Describes one session between a member and a trainer, with display names, start and end times,
 * status, and optional notes, plan and row version.
 */
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

public record PtSessionDto(
    Guid Id,
    Guid OrganizationId,
    Guid MemberUserId,
    string MemberDisplayName,
    Guid TrainerUserId,
    string TrainerDisplayName,
    DateTimeOffset StartsAt,
    DateTimeOffset EndsAt,
    PtSessionStatus Status,
    string? Notes,
    Guid? TrainingPlanId,
    byte[]? RowVersion);
