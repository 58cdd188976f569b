/*
 * A unique index on user and ExternalId, with no row filter, makes saving a second blood pressure
 * reading with the same pair fail.
 */
using Cyvidex.Domain.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Cyvidex.Data.Configurations;

internal sealed class BloodPressureReadingConfiguration : IEntityTypeConfiguration<BloodPressureReading>
{
    public void Configure(EntityTypeBuilder<BloodPressureReading> b)
    {
        b.HasIndex(x => new { x.UserId, x.ExternalId }).IsUnique().HasDatabaseName("IX_BloodPressureReadings_UserId_ExternalId");
    }
}
