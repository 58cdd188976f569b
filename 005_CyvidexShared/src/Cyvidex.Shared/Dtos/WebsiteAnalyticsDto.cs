/*
 * Value records holding named counts, per-device counts and daily page views and visits.
 */
namespace Cyvidex.Shared.Dtos;

public record MetricCountDto(string Value, int Count);

public record DeviceSplitDto(int Desktop, int Mobile, int Tablet, int Unknown);

public record WebsiteAnalyticsPointDto(DateOnly Date, int PageViews, int Visits);
