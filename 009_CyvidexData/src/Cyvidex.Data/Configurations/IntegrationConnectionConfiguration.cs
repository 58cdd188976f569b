/*
 * Allows one live connection per user and provider. The index skips soft-deleted rows, so a user
 * can connect again after the old connection is soft-deleted.
 */
using Cyvidex.Domain.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Cyvidex.Data.Configurations;

internal sealed class IntegrationConnectionConfiguration : IEntityTypeConfiguration<IntegrationConnection>
{
    public void Configure(EntityTypeBuilder<IntegrationConnection> b)
    {
        b.HasIndex(x => new { x.UserId, x.Provider }).IsUnique().HasDatabaseName("IX_IntegrationConnections_UserId_Provider").HasFilter("[DeletedAt] IS NULL");
    }
}
