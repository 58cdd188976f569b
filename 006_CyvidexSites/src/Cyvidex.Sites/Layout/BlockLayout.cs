using System.Collections.Generic;

namespace Cyvidex.Sites.Layout;

/// <summary>
/// The block's layout: its rendering mode, an ordered collection of
/// <see cref="RowLayout"/>s forming a 12-column grid, plus a block-level
/// <see cref="StyleSet"/> and optional <see cref="BreakpointOverrides"/>.
/// This is the single aggregate root of the structure tree (ADR 0001).
/// </summary>
/// <remarks>
/// <para>
/// <b>Value object: record with init-only setters, no Entity (ADR 0001),
/// deep-nested by composition (ADR 0002).</b>
/// </para>
/// <para>
/// <b>Mode of use: <see cref="LayoutMode.Template"/> default. Per-instance
/// <see cref="LayoutMode"/> selection and the editor's mode-switch are
/// out of scope; the model only admits the route-backed default and exposes
/// the option to select <see cref="LayoutMode.Custom"/> per instance.</b>
/// </para>
/// </remarks>
public record BlockLayout
{
    /// <summary>
    /// Initializes a new instance of the <see cref="BlockLayout"/> record.
    /// </summary>
    /// <param name="Mode">The layout's rendering mode. Defaults to <see cref="LayoutMode.Template"/>.</param>
    /// <param name="Rows">The layout's rows. When omitted (or null), the layout holds zero rows —
    /// the renderer resolves the shared content-slot structure for an empty <see cref="LayoutMode.Template"/>
    /// block, so a row-less layout is the normal compact shape; a <see cref="LayoutMode.Custom"/> layout with
    /// no rows is edit-valid and showcases via the two-state placeholder (<c>BlockLinkSpec</c> §18).</param>
    /// <param name="Style">The style applied to this block on the base (desktop) breakpoint.</param>
    /// <param name="Overrides">The per-breakpoint overrides for this block.</param>
    public BlockLayout(
        LayoutMode Mode = LayoutMode.Template,
        IReadOnlyList<RowLayout>? Rows = null,
        StyleSet? Style = null,
        BreakpointOverrides? Overrides = null)
    {
        // Mode defaults to Template, the route-backed shape; a Custom layout has to pass its mode
        // explicitly.
        this.Mode = Mode;
        this.Style = Style;
        this.Overrides = Overrides;
        // A null or omitted Rows becomes an empty list, so Rows is never null after construction
        // and readers need no null check. A row-less Template block is the normal compact shape,
        // and a row-less Custom block is still valid for editing.
        this.Rows = Rows ?? [];
    }

    /// <summary>The layout's rendering mode. Defaults to <see cref="LayoutMode.Template"/>.</summary>
    public LayoutMode Mode { get; init; }

    /// <summary>Gets the style applied to this block on the base (desktop) breakpoint.</summary>
    public StyleSet? Style { get; init; }

    /// <summary>Gets the per-breakpoint overrides for this block.</summary>
    public BreakpointOverrides? Overrides { get; init; }

    /// <summary>Gets the ordered 12-column rows in this block.</summary>
    public IReadOnlyList<RowLayout> Rows { get; init; } = [];

    /// <summary>
    /// Deconstructs this block, exposing the <c>Mode</c>, <c>Rows</c>,
    /// <c>Style</c>, and <c>Overrides</c> components so callers can use record pattern matching.
    /// </summary>
    public void Deconstruct(
        out LayoutMode Mode,
        out IReadOnlyList<RowLayout> Rows,
        out StyleSet? Style,
        out BreakpointOverrides? Overrides)
    {
        // Components come out in constructor order (Mode, Rows, Style, Overrides), so
        // deconstructing and passing the parts back to the constructor rebuilds an equal layout.
        // Rows is never null here.
        Mode = this.Mode;
        Rows = this.Rows;
        Style = this.Style;
        Overrides = this.Overrides;
    }
}
