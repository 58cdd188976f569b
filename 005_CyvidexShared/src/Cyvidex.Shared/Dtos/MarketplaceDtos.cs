namespace Cyvidex.Shared.Dtos;

/// <summary>
/// Price entry for a marketplace product.
/// </summary>
public sealed record MarketplaceProductPriceDto(
    string   Currency,
    string   PriceType,
    decimal? Cost,
    decimal? ListPrice,
    decimal? SellPrice,
    bool     SellPriceOverridden);
