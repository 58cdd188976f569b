using System.Text.Json;
using System.Text.Json.Serialization;
using Cyvidex.Sites.Layout;

namespace Cyvidex.App.Shared.Components.Site.Builder;

/// <summary>
/// Wire protocol shared by the builder editor and its preview canvas. Addresses identify nodes by
/// id — block, row, column, element — so a hover on the canvas can select the corresponding builder
/// node without the two sides holding shared references.
/// </summary>
public static class BridgeProtocol
{
    /// <summary>
    /// Current protocol version. Bump when a message shape changes in a way that older readers
    /// would misinterpret; additive fields do not require a bump.
    /// </summary>
    public const int Version = 1;

    /// <summary>Envelope source for messages authored by the editor (posted to the canvas).</summary>
    public const string EditorSource = "x-editor";

    /// <summary>Envelope source for messages authored by the preview canvas (posted to the editor).</summary>
    public const string CanvasSource = "x-canvas";

    /// <summary>Serializes with the web defaults, so wire strings use camel case.</summary>
    public static readonly JsonSerializerOptions PayloadJsonOptions = new(JsonSerializerDefaults.Web);

    /// <summary>Breakpoint-to-wire mapping.</summary>
    public static string ToWire(this Breakpoint breakpoint) => breakpoint switch
    {
        Breakpoint.Desktop => "desktop",
        Breakpoint.Tablet => "tablet",
        Breakpoint.Phone => "phone",
        _ => throw new ArgumentOutOfRangeException(nameof(breakpoint), breakpoint, null),
    };

    /// <summary>Wire-to-breakpoint parser. Unknown or null values fall back to <see cref="Breakpoint.Desktop"/>.</summary>
    public static Breakpoint ParseBreakpoint(string? wire) => wire switch
    {
        "tablet" => Breakpoint.Tablet,
        "phone" => Breakpoint.Phone,
        _ => Breakpoint.Desktop,
    };
}

/// <summary>
/// Address of a node inside a page. Each deeper field is null when the address targets a higher
/// level — e.g. an address with <c>RowId == null</c> targets a block, not a row inside that block.
/// Keeping IDs instead of positions lets the editor resolve an address without holding a stale
/// reference across re-renders.
/// </summary>
/// <param name="BlockId">-> block id.</param>
/// <param name="RowId">-> row id, or null for a block-level target.</param>
/// <param name="ColId">-> column id, or null for a row-level target.</param>
/// <param name="ElementId">-> element id, or null for a column-level target.</param>
public sealed partial record NodeAddress(
    Guid BlockId,
    Guid? RowId = null,
    Guid? ColId = null,
    Guid? ElementId = null)
{
    /// <summary>True when the address points at an element.</summary>
    public bool IsElement => ElementId.HasValue;

    /// <summary>True when the address points at a column.</summary>
    public bool IsColumn
        => ColId.HasValue && !ElementId.HasValue;

    /// <summary>True when the address points at a row.</summary>
    public bool IsRow
        => RowId.HasValue && !ColId.HasValue;

    /// <summary>True when the address points at a block itself (whole block target).</summary>
    public bool IsBlockOnly
        => !RowId.HasValue;
}

/// <summary>
/// Light block descriptor — enough for the editor to label and reorder blocks without shipping
/// the whole structure back over the bridge.
/// </summary>
/// <param name="BlockId">-> block id.</param>
/// <param name="Type">-> block type (e.g. <c>"html"</c>, <c>"image"</c>).</param>
/// <param name="Mode">-> block mode for type variants (e.g. <c>"markdown"</c>).</param>
public sealed record ReadyBlockSummary(
    [property: JsonPropertyName("blockId")] Guid BlockId,
    [property: JsonPropertyName("type")] string Type,
    [property: JsonPropertyName("mode")] string? Mode);

/// <summary>
/// Ready payload. Sent by the canvas after it has rendered the blocks so the editor knows which
/// blocks are on screen.
/// </summary>
/// <param name="PageKey">-> page key; used by the editor to validate the message belongs to the open page.</param>
/// <param name="Blocks">-> flat block summaries in their rendered order; rows and columns are not enumerated.</param>
public sealed record ReadyPayload(
    [property: JsonPropertyName("pageKey")] string PageKey,
    [property: JsonPropertyName("blocks")] IReadOnlyList<ReadyBlockSummary> Blocks);

/// <summary>Absolute bounding rectangle in CSS pixels.</summary>
/// <param name="X">-> left edge in CSS pixels.</param>
/// <param name="Y">-> top edge in CSS pixels.</param>
/// <param name="Width">-> width in CSS pixels.</param>
/// <param name="Height">-> height in CSS pixels.</param>
public sealed record BridgeRect(
    [property: JsonPropertyName("x")] double X,
    [property: JsonPropertyName("y")] double Y,
    [property: JsonPropertyName("width")] double Width,
    [property: JsonPropertyName("height")] double Height);

/// <summary>
/// Hover payload. Describes the addressable node under the pointer on the canvas together with
/// its bounding rectangle.
/// </summary>
/// <param name="BlockId">-> block id the pointer resolved to.</param>
/// <param name="RowId">-> row id, or null when hovering the block itself.</param>
/// <param name="ColId">-> column id, or null when hovering a row or block.</param>
/// <param name="ElementId">-> element id, or null when hovering a column, row or block.</param>
/// <param name="Rect">-> bounding rect of the hovered node for the overlay.</param>
public sealed record HoverPayload(
    [property: JsonPropertyName("blockId")] Guid BlockId,
    [property: JsonPropertyName("rowId")] Guid? RowId,
    [property: JsonPropertyName("colId")] Guid? ColId,
    [property: JsonPropertyName("elementId")] Guid? ElementId,
    [property: JsonPropertyName("rect")] BridgeRect Rect)
{
    /// <summary>Converts a received payload back to a typed <see cref="NodeAddress"/>.</summary>
    public NodeAddress ToAddress()
        => new(BlockId, RowId, ColId, ElementId);
}

/// <summary>
/// Move payload. Announces that a block moves from one address to another.
/// </summary>
/// <param name="BlockId">-> block id being moved.</param>
/// <param name="From">-> origin address the block sits at before the move.</param>
/// <param name="To">-> proposed destination address.</param>
public sealed record MovePayload(
    [property: JsonPropertyName("blockId")] Guid BlockId,
    [property: JsonPropertyName("from")] NodeAddress From,
    [property: JsonPropertyName("to")] NodeAddress To);
