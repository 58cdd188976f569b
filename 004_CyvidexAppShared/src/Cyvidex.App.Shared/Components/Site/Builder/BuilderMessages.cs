using System.Text.Json.Serialization;

using Cyvidex.Sites.Layout;

namespace Cyvidex.App.Shared.Components.Site.Builder;

// Editor JS → .NET (resize.js sendToDotNet): { bridgeGuid, type, payload }. Whole-Int
// percentages per the design.
public sealed record ResizePayload(
    [property: JsonPropertyName("blockId")] Guid BlockId,
    [property: JsonPropertyName("colId")] Guid ColId,
    [property: JsonPropertyName("span")] int Span);

/// <summary>
/// .NET → Editor JS preview push. <paramref name="Field"/> is the entity property; Layout blocks remap at the
/// IframeBuilderBridge.setPreviewText boundary — never on the wire.
/// </summary>
public sealed record TextEditPayload(
    [property: JsonPropertyName("blockId")] Guid BlockId,
    [property: JsonPropertyName("field")] string Field,
    [property: JsonPropertyName("value")] string Value);

// Editor error discriminators live in [Design/INTERFACES.md §Error discipline].
public sealed record CanvasErrorPayload(
    [property: JsonPropertyName("code")] string Code,
    [property: JsonPropertyName("message")] string Message);

/// <summary>
/// Unlike the payloads above, these records carry no JsonPropertyName attributes, so their wire
/// names depend on the serializer's naming policy.
/// </summary>
public sealed record InitPayload(string Breakpoint, NodeAddress? Selection);

/// <summary>
/// Carries the whole BlockLayout for the block rather than a change, so applying it replaces the
/// block's layout outright.
/// </summary>
public sealed record ApplyPayload(Guid BlockId, BlockLayout Layout);

public sealed record RevertPayload(Guid BlockId);

public sealed record BreakpointPayload(string Breakpoint);

public sealed record ScrollToPayload(Guid BlockId);

public sealed record ThemePayload(string Css);
