/*
 * Holds one electrocardiogram reading as an immutable record compared by value.
 */
using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

/// <summary>
/// Only the measurement fields are nullable, so a reading can omit them.
/// </summary>
public record ElectrocardiogramDto(
    string ExternalId,
    DateTimeOffset RecordedAt,
    ElectrocardiogramClassification Classification,
    double? AverageHeartRateBpm,
    double? SamplingFrequencyHz,
    int? NumberOfVoltageMeasurements,
    int? SymptomsStatus);
