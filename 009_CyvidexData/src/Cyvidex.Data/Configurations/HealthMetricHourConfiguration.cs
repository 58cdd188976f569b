/*
 * Keeps one row per user, metric type, UTC hour start and source, so each source adds at most one
 * row per metric per hour.
 */
using Cyvidex.Domain.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Cyvidex.Data.Configurations;

internal sealed class HealthMetricHourConfiguration : IEntityTypeConfiguration<HealthMetricHour>
{
    public void Configure(EntityTypeBuilder<HealthMetricHour> b)
    {
        b.HasIndex(x => new { x.UserId, x.Type, x.HourStartUtc, x.Source }).IsUnique().HasDatabaseName("IX_HealthMetricHours_UserId_Type_HourStartUtc_Source");
    }
}
