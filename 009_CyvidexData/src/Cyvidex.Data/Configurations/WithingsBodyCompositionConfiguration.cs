/*
 * A unique index on user and ExternalId, with no row filter, means even a soft-deleted measurement
 * blocks another row with the same Withings id for that user.
 */
using Cyvidex.Domain.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Cyvidex.Data.Configurations;

internal sealed class WithingsBodyCompositionConfiguration : IEntityTypeConfiguration<WithingsBodyComposition>
{
    public void Configure(EntityTypeBuilder<WithingsBodyComposition> b)
    {
        b.HasIndex(x => new { x.UserId, x.ExternalId }).IsUnique().HasDatabaseName("IX_WithingsBodyCompositions_UserId_ExternalId");
    }
}
