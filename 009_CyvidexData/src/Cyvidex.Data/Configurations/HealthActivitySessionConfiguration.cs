/*
 * A unique index on user and ExternalId, with no row filter, makes a second activity session with
 * the same external id fail for that user.
 */
using Cyvidex.Domain.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Cyvidex.Data.Configurations;

internal sealed class HealthActivitySessionConfiguration : IEntityTypeConfiguration<HealthActivitySession>
{
    public void Configure(EntityTypeBuilder<HealthActivitySession> b)
    {
        b.HasIndex(x => new { x.UserId, x.ExternalId }).IsUnique().HasDatabaseName("IX_HealthActivitySessions_UserId_ExternalId");
    }
}
