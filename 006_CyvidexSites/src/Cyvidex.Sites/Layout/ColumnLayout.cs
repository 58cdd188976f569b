using System;
using System.Collections.Generic;

namespace Cyvidex.Sites.Layout;

/// <summary>
/// A single column inside a <see cref="RowLayout"/>, spanning <see cref="Span"/>
/// of the 12-column grid. Owns ordered <see cref="ElementLayout"/>s, a
/// <see cref="StyleSet"/>, and optional <see cref="BreakpointOverrides"/>.
/// </summary>
/// <remarks>
/// <para>
/// <b>Value object: record with init-only setters, no Entity (ADR 0001),
/// deep-nested by composition (ADR 0002).</b>
/// </para>
/// <para>
/// <b>Grid span: integer, guarantee <c>1 ≤ Span ≤ 12</c>,
/// invariant-validated at construction.</b> The grid is 12 columns. Span
/// is an integer rather than a fraction so the layout engine can compose
/// widths, gutters, and future column reassignment without floating-point
/// drift.
/// </para>
/// </remarks>
public record ColumnLayout
{
    private readonly int _span;

    /// <summary>
    /// Gets the id of this column, unique within the surrounding row.
    /// </summary>
    public required Guid Id { get; init; }

    /// <summary>
    /// Gets the number of grid columns this column spans.
    /// Invariant: 1 ≤ span ≤ 12.
    /// </summary>
    public required int Span
    {
        get => _span;
        // Validation sits in the init accessor, and Span is required. The check therefore runs for
        // every object initializer and for every with-expression that sets Span, and values such
        // as 0 or 13 throw.
        init
        {
            if (value < 1 || value > 12)
            {
                throw new ArgumentOutOfRangeException(nameof(Span), value, "Span must be between 1 and 12.");
            }
            // The field is written only after the range check passes, so no instance ever holds a
            // span outside 1 to 12.
            _span = value;
        }
    }

    /// <summary>Gets the non-owning element references this column renders, in order.</summary>
    public IReadOnlyList<ElementLayout> Elements { get; init; } = [];

    /// <summary>Gets the style applied to this column on the base (desktop) breakpoint.</summary>
    public StyleSet? Style { get; init; }

    /// <summary>Gets the per-breakpoint overrides for this column.</summary>
    public BreakpointOverrides? Overrides { get; init; }
}
