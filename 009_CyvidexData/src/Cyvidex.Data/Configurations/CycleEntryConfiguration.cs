/*
 * A unique index on user and ExternalId, with no row filter, lets each external cycle entry id
 * occur once per user.
 */
using Cyvidex.Domain.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Cyvidex.Data.Configurations;

internal sealed class CycleEntryConfiguration : IEntityTypeConfiguration<CycleEntry>
{
    public void Configure(EntityTypeBuilder<CycleEntry> b)
    {
        b.HasIndex(x => new { x.UserId, x.ExternalId }).IsUnique().HasDatabaseName("IX_CycleEntries_UserId_ExternalId");
    }
}
