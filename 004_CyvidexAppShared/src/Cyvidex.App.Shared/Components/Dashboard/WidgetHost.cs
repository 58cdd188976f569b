/*
 * Maps a widget type string to a widget component and renders it through Blazor's
 * DynamicComponent. Each time parameters arrive, OnParametersSet calls Resolve to pick the
 * component type and, for configurable widgets, a parameter dictionary built by Cfg.
 * BuildRenderTree then emits that pair. An unrecognised type string resolves to no component, so
 * the host renders nothing rather than failing.
 */
using System.Text.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Cyvidex.App.Shared.Components.Dashboard.Widgets;
using Cyvidex.App.Shared.Components.Dashboard.Widgets.Admin;

namespace Cyvidex.App.Shared.Components.Dashboard;

/// <summary>
/// Renders one dashboard widget by its type name, handing it the saved <c>config</c>.
/// Uses Blazor's <see cref="DynamicComponent"/>, which accepts a <c>Type</c> plus a
/// parameter dictionary.
/// </summary>
public class WidgetHost : ComponentBase
{
    /// <summary>
    /// Matched exactly and case-sensitively against the arms in Resolve; a value such as "metric"
    /// or an empty string matches nothing and the host renders nothing.
    /// </summary>
    [Parameter, EditorRequired] public string Type { get; set; } = "";
    /// <summary>
    /// Forwarded only to widgets whose Resolve arm calls Cfg; for every other widget type it is
    /// dropped even when set.
    /// </summary>
    [Parameter] public JsonElement? Config { get; set; }

    [CascadingParameter] public DashboardScopeContextValue? Scope { get; set; }

    /// <summary>
    /// Both fields are replaced together on every parameter set, so the rendered component and its
    /// parameters always come from the same Resolve call.
    /// </summary>
    private Type? _component;
    private Dictionary<string, object?>? _params;

    /// <summary>
    /// Resolving here rather than once at initialization means a parent that changes Type or Config
    /// swaps the hosted widget, or its config, on the next render.
    /// </summary>
    protected override void OnParametersSet()
    {
        var (comp, ps) = Resolve(Type, Config);
        _component = comp;
        _params = ps;
    }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // Null when Resolve found no match, in which case the host emits no markup at all.
        if (_component is not null)
        {
            // Sequence numbers 0 to 2 are fixed literals so the renderer's diff can match frames
            // between renders; keep them constant if lines are added.
            __builder.OpenComponent<DynamicComponent>(0);
            __builder.AddComponentParameter(1, nameof(DynamicComponent.Type), _component);
            __builder.AddComponentParameter(2, nameof(DynamicComponent.Parameters), _params);
            __builder.CloseComponent();
        }
    }

    /// <summary>
    /// Each arm pairs a type string with its component; the second element is null for widgets
    /// rendered without parameters and Cfg(config) for those that take a Config. For example "Stat"
    /// with a config yields StatWidget and a dictionary holding {"Config": element}, while
    /// "Glucose" yields GlucoseWidget and null whatever Config holds. Adding a widget means adding
    /// an arm here, and any string not listed falls to the final (null, null) arm.
    /// </summary>
    private static (Type? Component, Dictionary<string, object?>? Parameters) Resolve(string type, JsonElement? config) => type switch
    {
        "Glucose"             => (typeof(GlucoseWidget),                          null),
        "Metric"              => (typeof(MetricWidget),                         Cfg(config)),
        "BodyMetric"          => (typeof(BodyMetricWidget),                     Cfg(config)),
        "Stat"                => (typeof(StatWidget),                            Cfg(config)),
        "RecentActivity"      => (typeof(RecentActivityWidget),                  null),
        "Achievements"        => (typeof(AchievementsWidget),                    null),
        "TrainingPlans"       => (typeof(TrainingPlansWidget),                   null),
        "NutritionPlans"      => (typeof(NutritionPlansWidget),                  null),
        "ExerciseCatalog"     => (typeof(ExerciseCatalogWidget),                 null),
        "QuickActions"        => (typeof(QuickActionsWidget),                    null),
        "BloodPressure"       => (typeof(BloodPressureWidget),                   null),
        "Nutrition"           => (typeof(NutritionWidget),                       null),
        "ActivitySessions"    => (typeof(ActivitySessionsWidget),                null),
        "Cycle"               => (typeof(CycleWidget),                           null),
        "ECG"                 => (typeof(EcgWidget),                             null),
        // Admin widgets
        "OrgHeadcount"        => (typeof(OrgHeadcountWidget),                    null),
        "ActiveMembers"       => (typeof(ActiveMembersWidget),                   null),
        "StaffCount"          => (typeof(StaffCountWidget),                      null),
        "RecentMembers"       => (typeof(RecentMembersWidget),                   null),
        "BookingVolume"       => (typeof(BookingVolumeWidget),                   null),
        "ActiveSubscriptions" => (typeof(ActiveSubscriptionsWidget),            null),
        "AuditLog"            => (typeof(AuditLogWidget),                        null),
        "RevenueTrend"        => (typeof(RevenueTrendWidget),              Cfg(config)),
        "RevenueThisPeriod"   => (typeof(RevenueThisPeriodWidget),         Cfg(config)),
        "PracticeClaims"      => (typeof(PracticeClaimsWidget),                  null),
        "PlansCount"          => (typeof(PlansCountWidget),                     null),
        "MemberRetention"     => (typeof(MemberRetentionWidget),           Cfg(config)),
        "PlanAdoption"        => (typeof(PlanAdoptionWidget),                   null),
        "AllOrgsRevenue"      => (typeof(AllOrgsRevenueWidget),            Cfg(config)),
        "AllOrgsBookings"     => (typeof(AllOrgsBookingsWidget),           Cfg(config)),
        "OrgBreakdown"        => (typeof(OrgBreakdownWidget),              Cfg(config)),
        "PlatformTotals"      => (typeof(PlatformTotalsWidget),                 null),
        "PlatformRevenue"     => (typeof(PlatformRevenueWidget),                null),
        "TopOrgs"             => (typeof(TopOrgsWidget),                        null),
        _                        => (null, null),
    };

    // Configurable widgets read a "Config" parameter.
    private static Dictionary<string, object?>? Cfg(JsonElement? config) =>
        config is null ? null : new Dictionary<string, object?> { ["Config"] = config.Value };
}
