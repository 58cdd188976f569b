/*
 * Records for billing and engagement reports: weekly revenue points with a total and currency,
 * weekly retention cohorts, and per-plan adoption counts.
 */
using System;
using System.Collections.Generic;

namespace Cyvidex.Shared.Dtos;

/// <summary>
/// Amounts are whole cents in an int, and each point is keyed by a date.
/// </summary>
public record RevenuePointDto(DateOnly Week, int AmountCents, int InvoiceCount);

public record RevenueTrendDto(
    IReadOnlyList<RevenuePointDto> Points,
    int TotalCents,
    string Currency);

public record RetentionCohortDto(
    DateOnly CohortWeek,
    int Size,
    IReadOnlyList<int> RetainedByWeek);

public record RetentionReportDto(IReadOnlyList<RetentionCohortDto> Cohorts);

public record PlanAdoptionEntryDto(
    Guid PlanId,
    string PlanName,
    int ActiveUsers,
    int CompletedSessions);
