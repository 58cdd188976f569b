/*
 * Immutable positional record grouping a trainer id, a date, a duration and a granularity, with no
 * optional members.
 */
using System;

namespace Cyvidex.Shared.Dtos;

public record PtAvailabilityRequestDto(Guid TrainerUserId, DateOnly Date, int DurationMinutes, int GranularityMinutes);
