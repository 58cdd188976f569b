using System;
using System.Collections.Generic;

namespace Cyvidex.Sites.Layout;

/// <summary>
/// One row of a <see cref="BlockLayout"/>'s grid: an ordered collection of
/// <see cref="ColumnLayout"/>s, plus a <see cref="StyleSet"/>
/// and optional <see cref="BreakpointOverrides"/> for the row itself.
/// </summary>
/// <remarks>
/// <para>
/// <b>Value object: record with init-only setters, no Entity (ADR 0001),
/// deep-nested by composition (ADR 0002).</b>
/// </para>
/// <para>
/// <b>Grid: 12-column row.</b> Editor mutation flow (e.g. splitting a column, adding
/// a row) constructs a new <see cref="RowLayout"/> with the spans recomputed
/// rather than mutating an existing instance.
/// </para>
/// </remarks>
public record RowLayout
{
    /// <summary>
    /// Initializes a new instance of the <see cref="RowLayout"/> record.
    /// </summary>
    /// <param name="Id">The id of this row, unique within the surrounding block.</param>
    /// <param name="Columns">The row's columns. When omitted (or null), the row holds zero columns.</param>
    /// <param name="Style">The style applied to this row on the base (desktop) breakpoint.</param>
    /// <param name="Overrides">The per-breakpoint overrides for this row.</param>
    public RowLayout(
        Guid Id,
        IReadOnlyList<ColumnLayout>? Columns = null,
        StyleSet? Style = null,
        BreakpointOverrides? Overrides = null)
    {
        // Each column checks its own 1 to 12 span when it is built; this constructor takes the
        // column list as given.
        this.Id = Id;
        this.Style = Style;
        this.Overrides = Overrides;
        // A null or omitted Columns becomes an empty list, so a zero-column row is representable
        // and Columns is never null after construction.
        this.Columns = Columns ?? [];
    }

    /// <summary>
    /// Gets the id of this row, unique within the surrounding block.
    /// </summary>
    public Guid Id { get; init; }

    /// <summary>Gets the style applied to this row on the base (desktop) breakpoint.</summary>
    public StyleSet? Style { get; init; }

    /// <summary>Gets the per-breakpoint overrides for this row.</summary>
    public BreakpointOverrides? Overrides { get; init; }

    /// <summary>Gets the ordered columns in this row. (Named <c>Columns</c> to avoid colliding
    /// with the <c>ColumnLayout</c> type used for each entry.)</summary>
    public IReadOnlyList<ColumnLayout> Columns { get; init; } = [];

    /// <summary>
    /// Deconstructs this row, exposing the
    /// <c>Id</c>, <c>Columns</c>, <c>Style</c>, and <c>Overrides</c> components so
    /// callers can use record pattern matching.
    /// </summary>
    public void Deconstruct(
        out Guid Id,
        out IReadOnlyList<ColumnLayout> Columns,
        out StyleSet? Style,
        out BreakpointOverrides? Overrides)
    {
        // Components come out in constructor order (Id, Columns, Style, Overrides), so
        // deconstructing and passing the parts back rebuilds an equal row, with the same Id and
        // columns in the same order.
        Id = this.Id;
        Columns = this.Columns;
        Style = this.Style;
        Overrides = this.Overrides;
    }
}
