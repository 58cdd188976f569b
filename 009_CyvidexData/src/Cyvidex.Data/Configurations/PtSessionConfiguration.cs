/*
 * Maps PtSession.RowVersion as a database row version, so an update made from a stale copy fails.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Cyvidex.Domain.Entities;

namespace Cyvidex.Data.Configurations;

internal sealed class PtSessionConfiguration : IEntityTypeConfiguration<PtSession>
{
    public void Configure(EntityTypeBuilder<PtSession> b)
    {
        b.Property(x => x.RowVersion).IsRowVersion();
    }
}
