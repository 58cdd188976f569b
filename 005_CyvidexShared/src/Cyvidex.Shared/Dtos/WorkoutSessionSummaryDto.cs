/*
 * Carries a compact view of a workout session: its status, optional timing and a set count.
 */
#nullable enable
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

public record WorkoutSessionSummaryDto(
    Guid Id,
    WorkoutStatus Status,
    DateTimeOffset? StartedAt,
    DateTimeOffset? CompletedAt,
    int? DurationSeconds,
    int SetCount);
