namespace Cyvidex.Dashboard;

/// <summary>One org stock widget's payload (spec 11.5/11.6). Values are
/// ready-formatted strings and pre-projected rows — this record is the
/// <c>Data</c> JSON contract the web widget components consume.</summary>
public sealed record OrgStockData(
    ResolverOutcome Outcome, string Title, string? Unit, string? Number,
    IReadOnlyList<OrgStockPoint>? Points,
    IReadOnlyList<OrgStockLine>? Lines,
    IReadOnlyList<OrgStockRow>? Rows,
    /// <summary>e.g. "Org name · 3" — renderers show it under the
    /// number, modes using it zero their chrome deltas (a constant
    /// suffix is not a trend).</summary>
    string? Context = null)
    : WidgetData(Outcome, Title, Unit, Number);

/// <summary>One point on a trend/chart widget, ready to plot.</summary>
public sealed record OrgStockPoint(string Date, double Value, string Label);

/// <summary>
/// One line on a <c>BookingVolume</c> chart. The widget renders one section
/// per service kind every org of the scope's model actually offers — a line
/// of zeros is still a legend entry, so the roster below the chart stays
/// meaningful instead of silently vanishing when a week is empty.
/// </summary>
public sealed record OrgStockLine(string Section, string Label, IReadOnlyList<double> Values);

/// <summary>One labelled aggregate in a stack widget.</summary>
public sealed record OrgStockRow(string Label, string Value);
