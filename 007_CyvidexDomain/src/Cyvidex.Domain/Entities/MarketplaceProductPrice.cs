/*
 * Holds one price row of a marketplace product for one currency and price type. Cost, list price
 * and sell price are nullable decimals, so any of them may be missing.
 */
using Cyvidex.Domain.Common;

namespace Cyvidex.Domain.Entities;

/// <summary>A price entry (per currency and price type) of a <see cref="MarketplaceProduct" />.</summary>
public class MarketplaceProductPrice : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid MarketplaceProductId { get; set; }
    public string Currency { get; set; } = string.Empty;
    public string PriceType { get; set; } = string.Empty;
    /// <summary>
    /// The margin follows as SellPrice minus Cost: 12.00 minus 9.00 leaves 3.00.
    /// </summary>
    public decimal? Cost { get; set; }
    public decimal? ListPrice { get; set; }
    public decimal? SellPrice { get; set; }
    /// <summary>
    /// A stored flag kept alongside SellPrice.
    /// </summary>
    public bool SellPriceOverridden { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
