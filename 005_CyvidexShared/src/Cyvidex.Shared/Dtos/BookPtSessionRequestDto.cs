/*
 * Immutable request record for booking a session; TrainingPlanId and Notes default to null when
 * left out.
 */
using System;

namespace Cyvidex.Shared.Dtos;

public record BookPtSessionRequestDto(
    Guid TrainerUserId,
    Guid MemberUserId,
    DateOnly Date,
    DateTimeOffset StartsAt,
    int DurationMinutes,
    int GranularityMinutes,
    Guid? TrainingPlanId = null,
    string? Notes = null);
