/*
 * Lets each price tier list a given feature only once, through a unique index on tier id and
 * feature with no row filter.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Cyvidex.Domain.Entities;

namespace Cyvidex.Data.Configurations;

internal sealed class PlatformTierEntitlementConfiguration : IEntityTypeConfiguration<PlatformTierEntitlement>
{
    public void Configure(EntityTypeBuilder<PlatformTierEntitlement> b)
    {
        b.HasIndex(x => new { x.PriceTierId, x.Feature }).IsUnique().HasDatabaseName("IX_PlatformTierEntitlements_PriceTierId_Feature");
    }
}
