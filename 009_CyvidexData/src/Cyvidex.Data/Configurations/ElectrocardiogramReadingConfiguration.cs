/*
 * A unique index on user and ExternalId, with no row filter, lets each external ECG reading id be
 * stored only once per user.
 */
using Cyvidex.Domain.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Cyvidex.Data.Configurations;

internal sealed class ElectrocardiogramReadingConfiguration : IEntityTypeConfiguration<ElectrocardiogramReading>
{
    public void Configure(EntityTypeBuilder<ElectrocardiogramReading> b)
    {
        b.HasIndex(x => new { x.UserId, x.ExternalId }).IsUnique().HasDatabaseName("IX_ElectrocardiogramReadings_UserId_ExternalId");
    }
}
