/*
 * Maps ClubEvent.RowVersion as a database row version, so an update made from a stale copy fails
 * on save.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Cyvidex.Domain.Entities;

namespace Cyvidex.Data.Configurations;

internal sealed class ClubEventConfiguration : IEntityTypeConfiguration<ClubEvent>
{
    public void Configure(EntityTypeBuilder<ClubEvent> b)
    {
        b.Property(x => x.RowVersion).IsRowVersion();
    }
}
