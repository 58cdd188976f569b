/*
 * Immutable records that carry marketplace data: catalogue rows with prices, the counts and time
 * of a sync, a sync outcome with an optional failure reason, and a price change request.
 */
namespace Cyvidex.Shared.Dtos;

/// <summary>
/// One row of the marketplace product catalogue, together with its configured prices.
/// </summary>
public sealed record MarketplaceProductDto(
    Guid Id,
    string Mpn,
    string ProviderName,
    string ServiceName,
    string? DisplayNameEn,
    string? DisplayNameDe,
    string? BlurbEn,
    string? BlurbDe,
    decimal? MinimumQuantity,
    decimal? MaximumQuantity,
    string BillingPeriodType,
    int? BillingPeriodCount,
    IReadOnlyList<string> DependsOn,
    bool IsOffered,
    bool IsAvailable,
    int SortOrder,
    string? RestrictToKind,
    DateTimeOffset? LastSyncedAt,
    IReadOnlyList<MarketplaceProductPriceDto> Prices);

/// <summary>
/// Counts of catalogue rows added, updated and withdrawn by one sync, with the time it ran.
/// </summary>
public sealed record MarketplaceSyncResultDto(
    int Added,
    int Updated,
    int Withdrawn,
    DateTimeOffset SyncedAt);

/// <summary>
/// Pairs the sync counts with a failure reason that may be absent.
/// </summary>
public sealed record MarketplaceSyncOutcomeDto(
    MarketplaceSyncResultDto Result,
    MarketplaceSyncFailureReason? FailureReason);

/// <summary>
/// Identifies the price by currency and price type; the sell price itself may be null.
/// </summary>
public sealed record UpdateMarketplacePriceRequest(
    string Currency,
    string PriceType,
    decimal? SellPrice);
