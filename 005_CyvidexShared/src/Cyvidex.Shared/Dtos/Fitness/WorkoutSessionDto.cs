/*
 * Immutable view of a workout session with its user, its optional organization and plan, its
 * timing, exertion and notes, and its sets.
 */
using System;
using System.Collections.Generic;
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

public record WorkoutSessionDto(
    Guid Id,
    Guid UserId,
    Guid? OrganizationId,
    Guid? TrainingPlanId,
    WorkoutStatus Status,
    DateTimeOffset? StartedAt,
    DateTimeOffset? CompletedAt,
    int? DurationSeconds,
    int? PerceivedExertion,
    string? Notes,
    IReadOnlyList<WorkoutSetDto> Sets
);
