/*
 * Immutable record of three plain ints: a day-of-week number plus start and end minute values.
 */
using System;

namespace Cyvidex.Shared.Dtos;

public record PtTrainerWorkingHoursDto(int DayOfWeek, int StartMinutes, int EndMinutes);
