using Cyvidex.Domain.Common;
using Cyvidex.Domain.Enums;

namespace Cyvidex.Domain.Entities;

/// <summary>A feature a <see cref="PlatformPriceTier" /> unlocks; one row per (tier, feature). The table carries no
/// audit or soft-delete columns.</summary>
public class PlatformTierEntitlement
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid PriceTierId { get; set; }
    public PlatformPriceTier? PriceTier { get; set; }
    public FeatureArea Feature { get; set; }
}
