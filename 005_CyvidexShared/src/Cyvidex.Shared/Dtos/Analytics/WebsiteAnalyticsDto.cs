/*
 * Immutable website analytics summary that pairs a point series with totals, bounce rate, average
 * session seconds, top pages and referrers, and device split.
 */
using System.Collections.Generic;

namespace Cyvidex.Shared.Dtos;

public record WebsiteAnalyticsDto(
    IReadOnlyList<WebsiteAnalyticsPointDto> Points,
    int TotalPageViews,
    int TotalVisits,
    double BounceRate,
    int AvgSessionSeconds,
    IReadOnlyList<MetricCountDto> TopPages,
    IReadOnlyList<MetricCountDto> TopReferrers,
    DeviceSplitDto DeviceSplit
);
