/*
 * Stores one synced catalogue product identified by Mpn, with provider and service names, optional
 * English and German display texts, quantity bounds and a billing period. Prices are kept in
 * MarketplaceProductPrice rows that point here by id. IsOffered and IsAvailable are two separate
 * flags, and LastSyncedAt records the latest sync.
 */
using Cyvidex.Domain.Common;

namespace Cyvidex.Domain.Entities;

/// <summary>One row of the platform marketplace product catalogue, synced from the distributor.</summary>
public class MarketplaceProduct : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public string Mpn { get; set; } = string.Empty;
    public string ProviderName { get; set; } = string.Empty;
    public string ServiceName { get; set; } = string.Empty;
    public string? DisplayNameEn { get; set; }
    public string? DisplayNameDe { get; set; }
    public string? BlurbEn { get; set; }
    public string? BlurbDe { get; set; }
    /// <summary>
    /// Both bounds are nullable decimals, so either one may be absent; for example, 1 and 300 allow
    /// 1 to 300.
    /// </summary>
    public decimal? MinimumQuantity { get; set; }
    public decimal? MaximumQuantity { get; set; }
    public string BillingPeriodType { get; set; } = string.Empty;
    public int? BillingPeriodCount { get; set; }
    /// <summary>
    /// Starts as an empty list, so it is not null after construction; it holds plain strings.
    /// </summary>
    public List<string> DependsOn { get; set; } = [];
    public bool IsOffered { get; set; }
    public bool IsAvailable { get; set; }
    public int SortOrder { get; set; }
    /// <summary>
    /// A nullable string, not an enum.
    /// </summary>
    public string? RestrictToKind { get; set; }
    public DateTimeOffset? LastSyncedAt { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
