namespace Cyvidex.App.Shared.Components.Dashboard;

/// <summary>
/// Shared responsive-layout constants for the dashboard board: the breakpoint
/// thresholds, each breakpoint's column count, and the 18-column wide ceiling.
/// </summary>
/// <remarks>
/// The dashboard's bands are sm, md, lg, xl.
/// </remarks>
public static class DashboardBreakpoints
{
    /// <summary>A viewport narrower than this is Sm.</summary>
    public const double SmMaxPx = 700;

    /// <summary>A viewport narrower than this (and at least <see cref="SmMaxPx"/>) is Md.</summary>
    public const double MdMaxPx = 1100;

    /// <summary>A viewport narrower than this (and at least <see cref="MdMaxPx"/>) is Lg.</summary>
    public const double LgMaxPx = 2000;

    /// <summary>The most columns a definition may ask for — the Xl ceiling.</summary>
    public const int XlColumns = 18;

    /// <summary>Maps a breakpoint to its column count: Sm 1, Md 6, Lg 12, Xl 18.</summary>
    public static int Columns(DashboardBreakpoint b) => b switch
    {
        DashboardBreakpoint.Sm => 1,
        DashboardBreakpoint.Md => 6,
        DashboardBreakpoint.Lg => 12,
        _ => XlColumns,
    };

    /// <summary>Maps a breakpoint to its lowercase key.</summary>
    public static string Key(DashboardBreakpoint b) => b switch
    {
        DashboardBreakpoint.Sm => "sm",
        DashboardBreakpoint.Md => "md",
        DashboardBreakpoint.Lg => "lg",
        _ => "xl",
    };

    /// <summary>Maps a viewport width in CSS pixels to its breakpoint band.</summary>
    public static DashboardBreakpoint FromWidth(double px) => px switch
    {
        < SmMaxPx => DashboardBreakpoint.Sm,
        < MdMaxPx => DashboardBreakpoint.Md,
        < LgMaxPx => DashboardBreakpoint.Lg,
        _ => DashboardBreakpoint.Xl,
    };
}
