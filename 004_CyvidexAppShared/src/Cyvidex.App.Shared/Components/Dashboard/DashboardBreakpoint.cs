namespace Cyvidex.App.Shared.Components.Dashboard;

/// <summary>
/// Grid breakpoint a dashboard widget cell's width applies at.
/// </summary>
public enum DashboardBreakpoint
{
    /// <summary>
    /// Sm is the zero value, so an unset breakpoint reads as Sm.
    /// </summary>
    Sm,
    Md,
    Lg,
    Xl,
}
