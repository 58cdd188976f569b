/*
 * Allows one glucose reading per user, measurement time and source. Two sources may record the
 * same moment, but a single source cannot record it twice.
 */
using Cyvidex.Domain.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Cyvidex.Data.Configurations;

internal sealed class GlucoseReadingConfiguration : IEntityTypeConfiguration<GlucoseReading>
{
    public void Configure(EntityTypeBuilder<GlucoseReading> b)
    {
        b.HasIndex(x => new { x.UserId, x.MeasuredAt, x.Source }).IsUnique().HasDatabaseName("IX_GlucoseReadings_UserId_MeasuredAt_Source");
    }
}
