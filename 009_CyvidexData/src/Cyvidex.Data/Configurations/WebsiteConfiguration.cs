/*
 * Gives each organization at most one non-deleted website and keeps slugs unique among non-deleted
 * sites. A soft-deleted site therefore releases both its organization slot and its slug.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Cyvidex.Domain.Entities;

namespace Cyvidex.Data.Configurations;

internal sealed class WebsiteConfiguration : IEntityTypeConfiguration<Website>
{
    public void Configure(EntityTypeBuilder<Website> b)
    {
        b.HasIndex(x => x.OrganizationId).IsUnique().HasDatabaseName("IX_Websites_OrganizationId").HasFilter("[DeletedAt] IS NULL");
        b.HasIndex(x => x.Slug).IsUnique().HasDatabaseName("IX_Websites_Slug").HasFilter("[DeletedAt] IS NULL");
    }
}
