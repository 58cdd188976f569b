/*
 * Maps WorkoutSession.RowVersion as a database row version, so a save made from a stale copy fails
 * instead of overwriting.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Cyvidex.Domain.Entities;

namespace Cyvidex.Data.Configurations;

internal sealed class WorkoutSessionConfiguration : IEntityTypeConfiguration<WorkoutSession>
{
    public void Configure(EntityTypeBuilder<WorkoutSession> b)
    {
        b.Property(x => x.RowVersion).IsRowVersion();
    }
}
