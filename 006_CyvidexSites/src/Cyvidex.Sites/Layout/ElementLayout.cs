using System.Text.Json.Nodes;

namespace Cyvidex.Sites.Layout;

// Styling lives here, in widget-agnostic documented shapes — never a widget's own
// free-form Props. The store and the move API navigate these shapes without
// knowing how any widget renders (spec §3.2, §3.7).
public record BreakpointOverrides(StyleSet? Tablet = null, StyleSet? Phone = null);

public record ElementLayout(
    Guid Id,
    string Widget,
    JsonObject? Props = null,
    StyleSet? Style = null,
    BreakpointOverrides? Overrides = null)
{
    /// <summary>
    /// A null Props argument becomes an empty JsonObject, so constructed layouts always have a
    /// Props object to write into.
    /// </summary>
    public JsonObject Props { get; init; } = Props ?? new JsonObject();
}
