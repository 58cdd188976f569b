/*
 * Builds the full list of widgets the dashboard add-palette can offer, and answers lookups and
 * palette queries over that list. Build adds entries in fixed order: member health charts, stats
 * and actions, then org stock widgets, platform widgets and all-orgs widgets. Each entry gets
 * default and minimum grid sizes, its allowed scopes, an optional org-kind gate and an
 * availability predicate, and every entry then passes through ComposeConfigFields to attach its
 * editor fields. Find matches entries by type and optional series, while Available filters them by
 * scope, org kind and, in member scope only, by availability signals.
 */
using Cyvidex.Domain.Enums;

namespace Cyvidex.Dashboard;

/// <summary>Grouping key for palette sections. Stable strings — the web
/// maps each to an icon + collapsible section header.</summary>
public static class WidgetCategory
{
    /// <summary>
    /// Each catalog entry's Category holds one of these values, so renaming one changes the
    /// grouping key the catalog reports.
    /// </summary>
    public const string Health = "Health";
    public const string Stats = "Stats";
    public const string Activity = "Activity";
    public const string Actions = "Actions";
    public const string Money = "Money";
    public const string Organization = "Organization";
    public const string Analytics = "Analytics";
    public const string Platform = "Platform";
}

/// <summary>
/// The widget catalog (S205-06): every widget type the add-palette can
/// offer, with a cheap availability predicate answered from the
/// member/org availability signals. "Data unavailable, connect X" is
/// surfaced by the renderer at <em>render</em> time, not by hiding here —
/// except where a widget is meaningless without its source or consent.
/// Some org stock widgets are gated to specific <see cref="OrganizationKind"/>s
/// (spec 11.5/11.6).
/// </summary>
public sealed class WidgetCatalog : IWidgetCatalog
{
    /// <summary>
    /// Ignores the signals, so an entry using it is offered whenever its scope and org kind allow.
    /// </summary>
    private static readonly Func<DashboardAvailability, bool> Always = a => true;
    /// <summary>
    /// Shared scope lists; Available includes an entry only when ctx.ScopeKind appears in the
    /// entry's Scopes.
    /// </summary>
    private static readonly IReadOnlyList<DashboardScopeKind> MemberOnly = [DashboardScopeKind.Member];
    private static readonly IReadOnlyList<DashboardScopeKind> OrgOnly = [DashboardScopeKind.Org];
    private static readonly IReadOnlyList<DashboardScopeKind> PlatformOnly = [DashboardScopeKind.Platform];
    private static readonly IReadOnlyList<DashboardScopeKind> AllOrgsOnly = [DashboardScopeKind.AllOrgs];
    /// <summary>
    /// Org-kind gates; Available compares ctx.OrgKind against these only when the scope is Org.
    /// </summary>
    private static readonly OrganizationKind[] AppointmentKinds = [OrganizationKind.Practice, OrganizationKind.Spa];
    private static readonly OrganizationKind[] FitnessKinds = [OrganizationKind.Gym, OrganizationKind.PersonalTrainer];

    /// <summary>
    /// Entry order matters because Find returns the first match: for example, Find("Metric", null)
    /// yields the entry for the first HealthSeriesType value.
    /// </summary>
    private static IReadOnlyList<WidgetCatalogEntry> Build()
    {
        var list = new List<WidgetCatalogEntry>();
        // A null OrgKinds means the entry has no org-kind gate, and Available treats it as open to
        // every org kind.
        IReadOnlyList<Cyvidex.Domain.Enums.OrganizationKind>? None = null;

        // --- Member: health charts + stats + activity + actions.
        foreach (HealthSeriesType s in Enum.GetValues<HealthSeriesType>())
        {
            // One Metric entry per HealthSeriesType, with the enum name stored in ConfigSeries;
            // the four numbers are DefaultW, DefaultH, MinW and MinH, so this entry is 3 wide by 2
            // high with a 2×2 minimum.
            list.Add(new WidgetCatalogEntry("Metric", s.ToString(), null,
                WidgetCategory.Health, 3, 2, 2, 2, MemberOnly, None, Always));
        }
        // Offered only when the GlucoseConnected signal is true.
        list.Add(new WidgetCatalogEntry("Glucose", null, null, WidgetCategory.Health, 3, 3, 3, 3,
            MemberOnly, None, a => a.GlucoseConnected)); // genuinely a CGM feature
        // The three Stat entries differ only in ConfigKey and have a null ConfigSeries, so
        // Find("Stat", null) returns the WeekSessions entry, while Find("Stat", "Streak") finds no
        // match and returns null.
        foreach (var key in new[] { "WeekSessions", "Streak", "TotalWorkouts" })
        {
            list.Add(new WidgetCatalogEntry("Stat", null, key, WidgetCategory.Stats, 3, 3, 2, 3,
                MemberOnly, None, Always));
        }
        // One BodyMetric entry per HealthMetricType, with the enum name carried in ConfigKey
        // rather than ConfigSeries.
        foreach (HealthMetricType m in Enum.GetValues<HealthMetricType>())
        {
            list.Add(new WidgetCatalogEntry("BodyMetric", null, m.ToString(), WidgetCategory.Health,
                3, 2, 2, 2, MemberOnly, None, Always));
        }
        list.Add(new WidgetCatalogEntry("RecentActivity", null, null, WidgetCategory.Activity, 6, 3, 4, 3,
            MemberOnly, None, Always));
        list.Add(new WidgetCatalogEntry("Achievements", null, null, WidgetCategory.Activity, 6, 3, 3, 2,
            MemberOnly, None, Always));
        list.Add(new WidgetCatalogEntry("TrainingPlans", null, null, WidgetCategory.Actions, 3, 3, 2, 3,
            MemberOnly, None, Always));
        list.Add(new WidgetCatalogEntry("NutritionPlans", null, null, WidgetCategory.Actions, 3, 3, 2, 3,
            MemberOnly, None, Always));
        list.Add(new WidgetCatalogEntry("ExerciseCatalog", null, null, WidgetCategory.Actions, 3, 3, 2, 3,
            MemberOnly, None, Always));
        // Extra health charts — available when a source is connected or consent is granted.
        list.Add(new WidgetCatalogEntry("BloodPressure", null, null, WidgetCategory.Health, 3, 2, 3, 2,
            MemberOnly, None, a => a.GoogleHealthConnected || a.HealthConnectConnected || a.WithingsConnected));
        // These predicates OR their signals, so the entry is offered as soon as any one of the
        // listed sources is connected.
        list.Add(new WidgetCatalogEntry("Nutrition", null, null, WidgetCategory.Health, 3, 2, 3, 2,
            MemberOnly, None, a => a.GoogleHealthConnected || a.HealthConnectConnected));
        list.Add(new WidgetCatalogEntry("ActivitySessions", null, null, WidgetCategory.Activity, 6, 3, 4, 3,
            MemberOnly, None, a => a.GoogleHealthConnected || a.HealthConnectConnected));
        list.Add(new WidgetCatalogEntry("Cycle", null, null, WidgetCategory.Health, 3, 2, 3, 2,
            MemberOnly, None, a => a.CycleConsentGranted));
        list.Add(new WidgetCatalogEntry("ECG", null, null, WidgetCategory.Health, 3, 2, 3, 2,
            MemberOnly, None, a => a.EcgConsentGranted));

        // --- Org stock widgets, some gated by org model (spec 11.5/11.6).
        list.Add(new WidgetCatalogEntry("RevenueTrend", null, null, WidgetCategory.Money, 6, 3, 4, 2,
            OrgOnly, None, Always));
        // Available evaluates IsAvailable only in Member scope, so the Always predicates on Org,
        // Platform and AllOrgs entries are never consulted.
        list.Add(new WidgetCatalogEntry("RevenueThisPeriod", null, null, WidgetCategory.Money, 3, 2, 2, 2,
            OrgOnly, None, Always));
        list.Add(new WidgetCatalogEntry("ActiveSubscriptions", null, null, WidgetCategory.Money, 3, 2, 2, 2,
            OrgOnly, None, Always));
        list.Add(new WidgetCatalogEntry("OrgHeadcount", null, null, WidgetCategory.Organization, 3, 2, 2, 2,
            OrgOnly, None, Always));
        list.Add(new WidgetCatalogEntry("ActiveMembers", null, null, WidgetCategory.Organization, 3, 2, 2, 2,
            OrgOnly, None, Always));
        list.Add(new WidgetCatalogEntry("StaffCount", null, null, WidgetCategory.Organization, 3, 2, 2, 2,
            OrgOnly, None, Always));
        list.Add(new WidgetCatalogEntry("RecentMembers", null, null, WidgetCategory.Organization, 6, 3, 4, 3,
            OrgOnly, None, Always));
        // Gated to FitnessKinds, so an Org dashboard whose OrgKind is null, or is anything other
        // than Gym or PersonalTrainer, does not see this entry.
        list.Add(new WidgetCatalogEntry("PlansCount", null, null, WidgetCategory.Organization, 3, 2, 2, 2,
            OrgOnly, FitnessKinds, Always));
        list.Add(new WidgetCatalogEntry("BookingVolume", null, null, WidgetCategory.Organization, 3, 2, 2, 2,
            OrgOnly, AppointmentKinds, Always));
        list.Add(new WidgetCatalogEntry("MemberRetention", null, null, WidgetCategory.Analytics, 6, 3, 4, 3,
            OrgOnly, None, Always));
        list.Add(new WidgetCatalogEntry("PlanAdoption", null, null, WidgetCategory.Analytics, 6, 3, 4, 3,
            OrgOnly, FitnessKinds, Always));
        list.Add(new WidgetCatalogEntry("AuditLog", null, null, WidgetCategory.Analytics, 6, 3, 4, 3,
            OrgOnly, None, Always));
        // Gated inline to a single kind, so only Practice org dashboards see this entry.
        list.Add(new WidgetCatalogEntry("PracticeClaims", null, null, WidgetCategory.Money, 3, 2, 2, 2,
            OrgOnly, [OrganizationKind.Practice], Always));

        // --- Platform admin widgets.
        list.Add(new WidgetCatalogEntry("PlatformTotals", null, null, WidgetCategory.Platform, 3, 2, 2, 2,
            PlatformOnly, None, Always));
        list.Add(new WidgetCatalogEntry("PlatformRevenue", null, null, WidgetCategory.Platform, 6, 3, 4, 2,
            PlatformOnly, None, Always));
        list.Add(new WidgetCatalogEntry("TopOrgs", null, null, WidgetCategory.Platform, 6, 3, 4, 3,
            PlatformOnly, None, Always));

        // --- All my organizations (universal XIRC accounting).
        // Reports consolidated in XIRC across every org the admin admins.
        list.Add(new WidgetCatalogEntry("AllOrgsRevenue", null, null, WidgetCategory.Money, 3, 2, 2, 2,
            AllOrgsOnly, None, Always));
        // AllOrgs entries have no org-kind gate, and Available applies no org-kind check outside
        // Org scope in any case.
        list.Add(new WidgetCatalogEntry("AllOrgsBookings", null, null, WidgetCategory.Organization, 3, 2, 2, 2,
            AllOrgsOnly, None, Always));
        list.Add(new WidgetCatalogEntry("OrgBreakdown", null, null, WidgetCategory.Organization, 6, 3, 4, 3,
            AllOrgsOnly, None, Always));

        // Each entry carries its editable configuration (spec 13.2).
        return list.Select(e => e with { ConfigFields = ComposeConfigFields(e) }).ToList();
    }

    /// <summary>Builds a widget's editor: the universal title → accent, plus
    /// whatever its type is about (metric / body metric / stat / range).</summary>
    private static IReadOnlyList<WidgetConfigField> ComposeConfigFields(WidgetCatalogEntry e)
    {
        // Build applies this through a with-expression, so ConfigFields is the only property that
        // differs from the entry as listed. Every widget's editor starts with a free-text title
        // that has no default, followed by an accent color select that defaults to "Default" and
        // uses ColorOptions.
        var f = new List<WidgetConfigField>
        {
            new("title", "Custom title", WidgetConfigFieldType.Text, null, null),
            new("color", "Accent color", WidgetConfigFieldType.Select, "Default", ColorOptions),
        };
        // Adds at most one type-specific field; any type not listed in the switch gets nothing
        // from it.
        switch (e.Type)
        {
            case "Metric":
                // The series field defaults to the entry's ConfigSeries and offers every
                // HealthSeriesType, with the enum name used as both value and label.
                f.Add(new WidgetConfigField("series", "Metric", WidgetConfigFieldType.Select,
                    e.ConfigSeries, Enum.GetValues<HealthSeriesType>()
                        .Select(s => new WidgetConfigOption(s.ToString(), s.ToString())).ToList()));
                break;
            case "BodyMetric":
                // The body-metric field is written to "key" and defaults to the entry's ConfigKey.
                f.Add(new WidgetConfigField("key", "Body metric", WidgetConfigFieldType.Select,
                    e.ConfigKey, Enum.GetValues<HealthMetricType>()
                        .Select(m => new WidgetConfigOption(m.ToString(), m.ToString())).ToList()));
                break;
            case "Stat":
                // Falls back to "WeekSessions" only when ConfigKey is null; every Stat entry Build
                // creates has a key, so the default is that entry's own key.
                f.Add(new WidgetConfigField("key", "Stat", WidgetConfigFieldType.Select,
                    e.ConfigKey ?? "WeekSessions",
                    [
                        new WidgetConfigOption("WeekSessions", "This week"),
                        new WidgetConfigOption("Streak", "Active streak"),
                        new WidgetConfigOption("TotalWorkouts", "Total workouts"),
                    ]));
                break;
        }
        // Checked independently of the switch, so any listed type gains a range field. For
        // example, RevenueThisPeriod defaults to "4w", while RevenueTrend defaults to "12w".
        if (AdminTrendTypes.Contains(e.Type))
        {
            f.Add(new WidgetConfigField("range", "Time range", WidgetConfigFieldType.Select,
                e.Type == "RevenueThisPeriod" ? "4w" : "12w",
                [
                    new WidgetConfigOption("4w", "4 weeks"), new WidgetConfigOption("12w", "12 weeks"),
                    new WidgetConfigOption("26w", "26 weeks"), new WidgetConfigOption("52w", "52 weeks"),
                ]));
        }
        return f;
    }

    /// <summary>
    /// Matched by exact, case-sensitive type name; unlisted types such as OrgHeadcount or
    /// PlatformTotals get no range field.
    /// </summary>
    private static readonly string[] AdminTrendTypes =
    [
        "RevenueTrend", "RevenueThisPeriod", "ActiveSubscriptions", "StaffCount", "RecentMembers",
        "MemberRetention", "PlanAdoption", "PlatformRevenue", "AllOrgsRevenue", "AllOrgsBookings",
    ];

    /// <summary>
    /// The first option carries WidgetColors.Default and is labelled "Auto"; each palette color
    /// follows, used as both its own value and label.
    /// </summary>
    private static readonly IReadOnlyList<WidgetConfigOption> ColorOptions = WidgetColors.Palette
        .Select(c => new WidgetConfigOption(c, c))
        .Prepend(new WidgetConfigOption(WidgetColors.Default, "Auto"))
        .ToList();

    /// <summary>
    /// Built per instance at construction; Build reads ColorOptions and AdminTrendTypes, which as
    /// static fields are initialized before any instance constructor runs.
    /// </summary>
    public IReadOnlyList<WidgetCatalogEntry> All { get; } = Build();

    /// <summary>
    /// Returns the first entry whose Type equals the given type; a null series matches any entry,
    /// otherwise ConfigSeries must match ordinally.
    /// </summary>
    public WidgetCatalogEntry? Find(string type, string? series)
        => All.FirstOrDefault(e => e.Type == type
            && (series is null || string.Equals(e.ConfigSeries, series, StringComparison.Ordinal)));

    /// <summary>
    /// Returns a new list on each call. For example, in Org scope with OrgKind Spa, BookingVolume
    /// is included and PlansCount is excluded; with a null OrgKind, every gated entry is dropped,
    /// and only Member scope runs IsAvailable against ctx.MemberSignals.
    /// </summary>
    public IReadOnlyList<WidgetCatalogEntry> Available(DashboardScopeContext ctx)
        => All.Where(e => e.Scopes.Contains(ctx.ScopeKind)
            && (ctx.ScopeKind != DashboardScopeKind.Org || e.OrgKinds is null
                || (ctx.OrgKind is { } k && e.OrgKinds.Contains(k)))
            && (ctx.ScopeKind != DashboardScopeKind.Member || e.IsAvailable(ctx.MemberSignals)))
            .ToList();
}
