/*
 * Derives a widget's header text, icon, accent color and chart range from its type string and its
 * saved JSON config. Every reader goes through Read, which only returns string-valued properties
 * of a JSON object, so a missing, null or non-object config yields the per-type defaults. Header
 * turns the chosen icon, color and title into the shared header row used by widget cards.
 */
using System.Text.Json;
using Cyvidex.Dashboard;
using Cyvidex.Domain.Enums;
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace Cyvidex.App.Shared.Components;

/// <summary>A dashboard widget's heading, accent color, icon and time range, read from its type and saved config.</summary>
public static class WidgetPresentation
{
    /// <summary>A widget card's header row: the icon in the accent colour, then the title.</summary>
    public static RenderFragment Header(string icon, Color color, string title) => header =>
    {
        header.OpenElement(0, "div");
        header.AddAttribute(1, "class", "d-flex align-center gap-2 mb-2");
        header.OpenComponent<MudIcon>(2);
        header.AddComponentParameter(3, "Icon", icon);
        header.AddComponentParameter(4, "Color", color);
        header.CloseComponent();
        header.OpenComponent<MudText>(5);
        header.AddComponentParameter(6, "Typo", Typo.subtitle2);
        header.AddComponentParameter(7, "Style", "opacity:.72;");
        header.AddAttribute(8, "ChildContent", (RenderFragment)(t => t.AddContent(9, title)));
        header.CloseComponent();
        header.CloseElement();
    };

    /// <summary>
    /// A non-blank "title" in config wins and is trimmed. Otherwise the name comes from the type,
    /// with config keys refining a few types. An unknown type returns the type string itself.
    /// </summary>
    public static string Title(string type, JsonElement? config, string? orgKind)
    {
        if (Read(config, "title") is { } custom && !string.IsNullOrWhiteSpace(custom))
        {
            return custom.Trim();
        }

        // Organization-aware noun, so "ActiveMembers" reads "Active patients" for a practice and
        // "Active clients" for a salon.
        var people = People(orgKind);
        return type switch
        {
            "Metric" => SeriesOf(config) is { } s ? HealthSeriesRegistry.For(s).Label : "Health metric",
            "BodyMetric" => Read(config, "key") switch
            {
                nameof(HealthMetricType.Weight) => "Weight",
                nameof(HealthMetricType.BodyFat) => "Body fat",
                nameof(HealthMetricType.RestingHeartRate) => "Resting heart rate",
                nameof(HealthMetricType.Sleep) => "Sleep",
                nameof(HealthMetricType.Hydration) => "Hydration",
                _ => "Body metric",
            },
            "Stat" => Read(config, "key") switch
            {
                "Streak" => "Active streak",
                "TotalWorkouts" => "Total workouts",
                _ => "This week",
            },
            "Glucose" => "Glucose",
            "RecentActivity" => "Recent activity",
            "Achievements" => "Achievements",
            "TrainingPlans" => "Training plans",
            "NutritionPlans" => "Nutrition plans",
            "ExerciseCatalog" => "Exercise catalogue",
            "QuickActions" => "Quick actions",
            "BloodPressure" => "Blood pressure",
            "Nutrition" => "Nutrition today",
            "ActivitySessions" => "Activity sessions",
            "Cycle" => "Cycle",
            "ECG" => "ECG",
            "OrgHeadcount" => people,
            "ActiveMembers" => "Active " + people.ToLowerInvariant(),
            "StaffCount" => "Staff",
            "RecentMembers" => "Recent " + people.ToLowerInvariant(),
            "BookingVolume" => "Bookings",
            "ActiveSubscriptions" => "Active subscriptions",
            "AuditLog" => "Audit log",
            "RevenueTrend" => "Revenue trend",
            "RevenueThisPeriod" => "Revenue this period",
            "PracticeClaims" => "Insurance claims",
            "PlansCount" => "Plans",
            "MemberRetention" => people[..^1] + " retention",
            "PlanAdoption" => "Plan adoption",
            "AllOrgsRevenue" => "Revenue, all organizations",
            "AllOrgsBookings" => "Upcoming bookings, all organizations",
            "OrgBreakdown" => "Organizations",
            "PlatformTotals" => "Platform totals",
            "PlatformRevenue" => "Platform revenue",
            "TopOrgs" => "Top organizations",
            _ => type,
        };
    }

    /// <summary>
    /// A "color" name must be in WidgetColors.Palette and parse as a MudBlazor Color. Anything else
    /// yields Color.Default, which callers can treat as "use the widget's own color".
    /// </summary>
    public static Color AccentColor(JsonElement? config)
    {
        var name = Read(config, "color");
        return name is not null && WidgetColors.Palette.Contains(name) && Enum.TryParse<Color>(name, out var color)
            ? color
            : Color.Default;
    }

    /// <summary>
    /// Icons follow the same type and key switches as Title, with shared icons for related types.
    /// An unknown type gets the generic widgets icon.
    /// </summary>
    public static string Icon(string type, JsonElement? config) => type switch
    {
        "Metric" => HealthSeriesRegistry.For(SeriesOf(config) ?? HealthSeriesType.OtherBodyMeasure).Icon,
        "BodyMetric" => Read(config, "key") switch
        {
            nameof(HealthMetricType.BodyFat) => Icons.Material.Filled.Percent,
            nameof(HealthMetricType.RestingHeartRate) => Icons.Material.Filled.Favorite,
            nameof(HealthMetricType.Sleep) => Icons.Material.Filled.Bedtime,
            nameof(HealthMetricType.Hydration) => Icons.Material.Filled.WaterDrop,
            _ => Icons.Material.Filled.MonitorWeight,
        },
        "Stat" => Read(config, "key") switch
        {
            "Streak" => Icons.Material.Filled.LocalFireDepartment,
            "TotalWorkouts" => Icons.Material.Filled.FitnessCenter,
            _ => Icons.Material.Filled.CalendarMonth,
        },
        "Glucose" => Icons.Material.Filled.Bloodtype,
        "RecentActivity" => Icons.Material.Filled.History,
        "Achievements" => Icons.Material.Filled.EmojiEvents,
        "TrainingPlans" => Icons.Material.Filled.ListAlt,
        "NutritionPlans" => Icons.Material.Filled.Restaurant,
        "ExerciseCatalog" => Icons.Material.Filled.FitnessCenter,
        "QuickActions" => Icons.Material.Filled.Bolt,
        "BloodPressure" => Icons.Material.Filled.Favorite,
        "Nutrition" => Icons.Material.Filled.Restaurant,
        "ActivitySessions" => Icons.Material.Filled.DirectionsRun,
        "Cycle" => Icons.Material.Filled.Event,
        "ECG" => Icons.Material.Filled.MonitorHeart,
        "OrgHeadcount" or "ActiveMembers" or "MemberRetention" => Icons.Material.Filled.People,
        "StaffCount" => Icons.Material.Filled.Badge,
        "RecentMembers" => Icons.Material.Filled.PersonAdd,
        "BookingVolume" or "AllOrgsBookings" => Icons.Material.Filled.EventAvailable,
        "ActiveSubscriptions" => Icons.Material.Filled.Autorenew,
        "AuditLog" => Icons.Material.Filled.History,
        "RevenueTrend" or "PlatformRevenue" => Icons.Material.Filled.TrendingUp,
        "RevenueThisPeriod" or "AllOrgsRevenue" => Icons.Material.Filled.Payments,
        "PracticeClaims" => Icons.Material.Filled.Assignment,
        "PlansCount" or "PlanAdoption" => Icons.Material.Filled.ListAlt,
        "OrgBreakdown" or "TopOrgs" => Icons.Material.Filled.Business,
        "PlatformTotals" => Icons.Material.Filled.Public,
        _ => Icons.Material.Filled.Widgets,
    };

    /// <summary>
    /// Only the four listed strings are accepted. A config of {"range":"12w"} gives 12, while a
    /// missing value or "8w" gives the caller's fallback.
    /// </summary>
    public static int RangeWeeks(JsonElement? config, int fallback) => Read(config, "range") switch
    {
        "4w" => 4,
        "12w" => 12,
        "26w" => 26,
        "52w" => 52,
        _ => fallback,
    };

    /// <summary>
    /// The org kind is parsed ignoring case. A null, unknown or other kind gives "Members".
    /// </summary>
    private static string People(string? orgKind) =>
        Enum.TryParse<OrganizationKind>(orgKind, ignoreCase: true, out var kind) ? kind switch
        {
            OrganizationKind.Practice => "Patients",
            OrganizationKind.PersonalTrainer or OrganizationKind.Spa or OrganizationKind.HairSalon or OrganizationKind.BeautySalon => "Clients",
            _ => "Members",
        } : "Members";

    /// <summary>
    /// Returns null when "series" is missing, not a string, or not a HealthSeriesType name (case
    /// ignored).
    /// </summary>
    private static HealthSeriesType? SeriesOf(JsonElement? config) =>
        Enum.TryParse<HealthSeriesType>(Read(config, "series"), ignoreCase: true, out var s) ? s : null;

    /// <summary>
    /// Numbers, booleans and nested objects under the key all give null, as does a config that is
    /// not an object.
    /// </summary>
    private static string? Read(JsonElement? config, string key) =>
        config is { ValueKind: JsonValueKind.Object } o && o.TryGetProperty(key, out var v) && v.ValueKind == JsonValueKind.String
            ? v.GetString()
            : null;
}
