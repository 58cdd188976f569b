/*
 * A unique index on user and ExternalId, with no row filter, lets each external nutrition entry id
 * be stored once per user.
 */
using Cyvidex.Domain.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Cyvidex.Data.Configurations;

internal sealed class NutritionEntryConfiguration : IEntityTypeConfiguration<NutritionEntry>
{
    public void Configure(EntityTypeBuilder<NutritionEntry> b)
    {
        b.HasIndex(x => new { x.UserId, x.ExternalId }).IsUnique().HasDatabaseName("IX_NutritionEntries_UserId_ExternalId");
    }
}
