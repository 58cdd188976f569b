namespace Cyvidex.Dashboard;

/// <summary>The resolved, display-ready payload of one widget instance.
/// A discriminated union — each kind carries only its own fields.</summary>
public abstract record WidgetData(
    ResolverOutcome Outcome, string Title, string? Unit, string? Number);

/// <summary>A trend chart: the series as <c>{from,to,avg,min,max,points}</c>.</summary>
public sealed record MetricData(
    ResolverOutcome Outcome, string Title, string? Unit, string? Number,
    string Series, object? Data) : WidgetData(Outcome, Title, Unit, Number);

/// <summary>S205-08: extra health charts (blood pressure, nutrition, activity,
/// cycle, ECG) — the opaque series shape, resolved in place from the cache.</summary>
public sealed record HealthChartData(
    ResolverOutcome Outcome, string Title, string? Unit, string? Number, object? Data)
    : WidgetData(Outcome, Title, Unit, Number);

/// <summary>Per-metric range (today's value + trend) — populated from the
/// member's scan after session 20, not by S205-07.</summary>
public sealed record BodyMetricData(
    ResolverOutcome Outcome, string Title, string? Unit, string? Number,
    HealthMetricRange? Range) : WidgetData(Outcome, Title, Unit, Number);

/// <summary>A single console tile (S205-07).</summary>
public sealed record StatTileData(
    ResolverOutcome Outcome, string Title, string? Unit, string? Number,
    string Key, int? Delta) : WidgetData(Outcome, Title, Unit, Number);

/// <summary>One data point of a chart — a structurally aggregated sample
/// (resting heart-rate style) or an episode marker. Part of the wire
/// contract; carried by <see cref="MetricData.Data"/>.</summary>
public sealed record SeriesPoint(DateTime At, double? Value, int? Severity, bool IsEpisode);

/// <summary>A routine list (S205-09).</summary>
public sealed record PlanListData(
    ResolverOutcome Outcome, string Title, string? Unit, string? Number,
    string Track, object[] Plans) : WidgetData(Outcome, Title, Unit, Number);

/// <summary>The recent-activity feed (S205-09).</summary>
public sealed record RecentActivityData(
    ResolverOutcome Outcome, string Title, string? Unit, string? Number,
    object[] Items) : WidgetData(Outcome, Title, Unit, Number);

/// <summary>Earned achievements (S205-09).</summary>
public sealed record AchievementsData(
    ResolverOutcome Outcome, string Title, string? Unit, string? Number,
    object[] Items) : WidgetData(Outcome, Title, Unit, Number);
