/*
 * Two immutable records hold block layout data: one for a single block, and one for a page's list
 * of blocks.
 */
using Cyvidex.Sites.Layout;

namespace Cyvidex.Sites.Content;

public sealed record BlockLayoutResponse(
    Guid BlockId,
    bool HasLayout,
    BlockLayout Layout);

public sealed record PageBlockLayoutsResponse(
    Guid PageId,
    IReadOnlyList<BlockLayoutResponse> Blocks);
