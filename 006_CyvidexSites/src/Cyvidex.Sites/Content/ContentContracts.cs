/*
 * Immutable request and response records for page, block, team-member and media payloads; they
 * hold values only, with no validation or behavior.
 */
using System.Text.Json;

namespace Cyvidex.Sites.Content;

public record UpdatePageRequest(string? Title, string? MetaDescription, bool IsEnabled);
/// <summary>
/// Content stays an untyped JsonElement, so this record fixes no shape for block data.
/// </summary>
public record UpdateBlockRequest(JsonElement Content, bool IsEnabled);
public record UpsertTeamMemberRequest(
    string Name,
    string LastName,
    string Position,
    string ShortDescription,
    Guid? ImageMediaId,
    bool Expert,
    int Order
);

public record WebsiteRefDto(Guid WebsiteId);

public record SiteMediaItemDto(Guid Id, string Url, string ContentType, string? Alt);

public record ReorderBlocksRequest(IReadOnlyList<Guid> BlockIds);

public record AddBlockRequest(string Type, int? Order);
public record AddBlockResponse(Guid BlockId);
