/*
 * Carries changes to a workout session. Every member is nullable, and ReadinessAfter defaults to
 * null so callers may omit it.
 */
#nullable enable
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

public record WorkoutSessionUpdateDto(
    WorkoutStatus? Status,
    DateTimeOffset? StartedAt,
    DateTimeOffset? CompletedAt,
    int? DurationSeconds,
    int? PerceivedExertion,
    string? Notes,
    byte[]? RowVersion,
    int? ReadinessAfter = null);
