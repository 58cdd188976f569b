/*
 * Records for a service's add-ons: a full view linked to its service through BookableServiceId,
 * plus the create and update inputs.
 */
using System;
namespace Cyvidex.Shared.Dtos;

public record ServiceAddOnDto(
    Guid Id,
    Guid BookableServiceId,
    string Name,
    int AdditionalDurationMinutes,
    long AdditionalPriceCents,
    bool Active
);

public record ServiceAddOnCreateDto(
    string Name,
    int AdditionalDurationMinutes,
    long AdditionalPriceCents
);

/// <summary>
/// All members are nullable, and unlike the create record it can set Active.
/// </summary>
public record ServiceAddOnUpdateDto(
    string? Name,
    int? AdditionalDurationMinutes,
    long? AdditionalPriceCents,
    bool? Active
);
