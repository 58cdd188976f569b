/*
 * Immutable records for day-pass options and checkout requests. The upsert shape has no Id,
 * IsActive or Synced, which only the full option carries.
 */
using System;

namespace Cyvidex.Shared.Dtos;

public record DayPassOptionDto(
    Guid Id,
    string Name,
    int DurationDays,
    int PriceCents,
    string Currency,
    bool IsActive,
    bool Synced);

public record UpsertDayPassOptionDto(
    string Name,
    int DurationDays,
    int PriceCents,
    string Currency);

public record StartDayPassCheckoutDto(Guid OptionId);

public record PublicDayPassCheckoutDto(Guid OptionId, string Email);
