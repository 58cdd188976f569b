/*
 * Records for body measurements: one for input with every field nullable, one for output that adds
 * ids.
 */
using System;

namespace Cyvidex.Shared.Dtos;

public record BodyMetricCreateDto(
    DateTimeOffset? MeasuredAt,
    decimal? WeightKg,
    decimal? BodyFatPct,
    int? RestingHeartRate,
    decimal? SleepHours,
    decimal? WaterLiters,
    string? Notes);

/// <summary>
/// MeasuredAt is required here, and Notes is not carried over from the create record.
/// </summary>
public record BodyMetricDto(
    Guid Id,
    Guid UserId,
    DateTimeOffset MeasuredAt,
    decimal? WeightKg,
    decimal? BodyFatPct,
    int? RestingHeartRate,
    decimal? SleepHours,
    decimal? WaterLiters);
