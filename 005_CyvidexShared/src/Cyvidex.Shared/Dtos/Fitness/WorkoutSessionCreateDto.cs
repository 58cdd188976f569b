/*
 * Input for creating a workout session, in which only Notes may be left out and then defaults to
 * null.
 */
using System;
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

public record WorkoutSessionCreateDto(
    Guid? OrganizationId,
    Guid? TrainingPlanId,
    WorkoutStatus Status,
    DateTimeOffset? StartedAt,
    string? Notes = null
);
