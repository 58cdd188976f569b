/*
 * Pairs a connector-online flag with a read-only list of recent cards.
 */
namespace Cyvidex.Shared.Dtos;

public sealed record RecentCardsResultDto(
    bool ConnectorOnline,
    IReadOnlyList<RecentCardDto> Cards);
