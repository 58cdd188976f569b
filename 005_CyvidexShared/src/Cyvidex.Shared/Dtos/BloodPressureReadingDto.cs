using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

/// <summary>Single blood-pressure reading.</summary>
public record BloodPressureReadingDto(
    DateTimeOffset MeasuredAt,
    double Systolic,
    double Diastolic,
    BloodPressureBodyPosition? BodyPosition,
    BloodPressureMeasurementLocation? Location,
    string? ExternalId);
