/*
 * Builds the starting dashboard for a scope. A spec list of widget type, optional config, width
 * and height is chosen by scope kind, and by organization kind or member signals where they apply.
 * Flow then packs the list left to right into a 12-column grid. Config objects become JSON
 * elements, and each item gets an id from its position in the list.
 */
using System.Text.Json;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.Dashboard;

public sealed class DefaultDashboardLayoutBuilder
{
  const int Columns = 12;

  /// <summary>
  /// Any scope kind other than Platform, Org or AllOrgs gets the member layout. A null OrgKind
  /// becomes the enum's default value, which then goes through the OrgSpecs switch like any other
  /// kind.
  /// </summary>
  public IReadOnlyList<DashboardItemDto> Build(DashboardScopeContext ctx) => ctx.ScopeKind switch
  {
    DashboardScopeKind.Platform => Flow(PlatformSpecs()),
    DashboardScopeKind.Org => Flow(OrgSpecs(ctx.OrgKind.GetValueOrDefault())),
    DashboardScopeKind.AllOrgs => Flow(AllOrgsSpecs()),
    _ => Flow(MemberSpecs(ctx.MemberSignals)),
  };

  static List<(string Type, object? Config, int W, int H)> MemberSpecs(DashboardAvailability a)
  {
    var l = new List<(string, object?, int, int)>
    {
      ("Stat", new { key = "WeekSessions" }, 3, 3),
      ("Stat", new { key = "Streak" }, 3, 3),
      ("Stat", new { key = "TotalWorkouts" }, 3, 3),
    };
    // Glucose fills the last three columns of the first row (3+3+3+3). RecentActivity still starts
    // at y=3 without it, because 9+6 already exceeds 12.
    if (a.GlucoseConnected) l.Add(("Glucose", null, 3, 3));
    l.Add(("RecentActivity", null, 6, 3));
    l.Add(("TrainingPlans", null, 3, 3));
    l.Add(("NutritionPlans", null, 3, 3));
    l.Add(("ExerciseCatalog", null, 3, 3));
    return l;
  }

  /// <summary>
  /// Each listed organization kind has its own fixed list, and any other kind gets the four-widget
  /// fallback.
  /// </summary>
  static List<(string Type, object? Config, int W, int H)> OrgSpecs(OrganizationKind kind) => kind switch
  {
    OrganizationKind.Gym => new()
    {
      ("RevenueTrend", null, 6, 3), ("OrgHeadcount", null, 3, 2), ("ActiveMembers", null, 3, 2),
      ("StaffCount", null, 3, 2), ("PlansCount", null, 3, 2),
      ("RecentMembers", null, 6, 3), ("MemberRetention", null, 6, 3),
    },
    OrganizationKind.Club => new()
    {
      ("RevenueTrend", null, 6, 3), ("OrgHeadcount", null, 3, 2), ("ActiveSubscriptions", null, 3, 2),
      ("StaffCount", null, 3, 2), ("BookingVolume", null, 3, 2),
      ("RecentMembers", null, 6, 3),
    },
    OrganizationKind.Practice => new()
    {
      ("PracticeClaims", null, 3, 2), ("OrgHeadcount", null, 3, 2), ("StaffCount", null, 3, 2),
      ("BookingVolume", null, 3, 2), ("RecentMembers", null, 6, 3), ("RevenueTrend", null, 6, 3),
    },
    OrganizationKind.PersonalTrainer => new()
    {
      ("OrgHeadcount", null, 3, 2), ("ActiveMembers", null, 3, 2), ("StaffCount", null, 3, 2),
      ("RecentMembers", null, 6, 3), ("RevenueTrend", null, 6, 3),
    },
    OrganizationKind.Standalone => new()
    {
      ("RevenueTrend", null, 6, 3), ("OrgHeadcount", null, 3, 2), ("StaffCount", null, 3, 2),
      ("BookingVolume", null, 3, 2), ("RecentMembers", null, 6, 3),
    },
    OrganizationKind.Staffing => new()
    {
      ("RevenueTrend", null, 6, 3), ("OrgHeadcount", null, 3, 2), ("StaffCount", null, 3, 2),
      ("BookingVolume", null, 3, 2), ("RecentMembers", null, 6, 3),
    },
    OrganizationKind.Spa => new()
    {
      ("RevenueTrend", null, 6, 3), ("OrgHeadcount", null, 3, 2), ("StaffCount", null, 3, 2),
      ("BookingVolume", null, 3, 2), ("ActiveMembers", null, 3, 2), ("RecentMembers", null, 6, 3),
    },
    _ => new()
    {
      ("RevenueTrend", null, 6, 3), ("OrgHeadcount", null, 3, 2), ("StaffCount", null, 3, 2),
      ("RecentMembers", null, 6, 3),
    },
  };

  static List<(string Type, object? Config, int W, int H)> PlatformSpecs() =>
    new()
    {
      ("PlatformTotals", null, 3, 2),
      ("PlatformRevenue", null, 6, 3),
      ("TopOrgs", null, 6, 3),
    };

  static List<(string Type, object? Config, int W, int H)> AllOrgsSpecs() =>
    new()
    {
      ("AllOrgsRevenue", null, 3, 2),
      ("AllOrgsBookings", null, 3, 2),
      ("OrgBreakdown", null, 6, 3),
    };

  static IReadOnlyList<DashboardItemDto> Flow(List<(string Type, object? Config, int W, int H)> specs)
  {
    var positions = new List<DashboardItemDto>();
    var x = 0;
    var y = 0;
    var rowH = 0;
    var ordinal = 0;
    foreach (var (type, config, w, h) in specs)
    {
      // Wrap when the widget would pass the right edge. The next row starts below the tallest
      // widget of the row just closed, so mixed heights never overlap. Gym example: RevenueTrend
      // 6x3 at (0,0), two 3x2 tiles at (6,0) and (9,0), then StaffCount wraps to (0,3).
      if (x + w > Columns)
      {
        x = 0;
        y += rowH;
        rowH = 0;
      }
      // Null config stays null. Serializing through object? writes the runtime properties of the
      // anonymous object, such as key.
      JsonElement? c = config is null ? null : System.Text.Json.JsonSerializer.SerializeToElement<object?>(config);
      // Ids run d0, d1, d2 in spec order, so they are unique only within one built layout.
      positions.Add(new DashboardItemDto($"d{ordinal++}", type, c, x, y, w, h));
      x += w;
      rowH = Math.Max(rowH, h);
    }
    return positions;
  }
}
