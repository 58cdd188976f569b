/*
 * Allows one Apple activity summary per user and activity date. The unique index has no row
 * filter, so every stored row counts.
 */
using Cyvidex.Domain.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Cyvidex.Data.Configurations;

internal sealed class AppleActivitySummaryConfiguration : IEntityTypeConfiguration<AppleActivitySummary>
{
    public void Configure(EntityTypeBuilder<AppleActivitySummary> b)
    {
        b.HasIndex(x => new { x.UserId, x.ActivityDate }).IsUnique().HasDatabaseName("IX_AppleActivitySummaries_UserId_ActivityDate");
    }
}
