/*
 * Keeps each page key unique within a website among non-deleted pages, while different websites
 * may reuse the same key.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Cyvidex.Domain.Entities;

namespace Cyvidex.Data.Configurations;

internal sealed class SitePageConfiguration : IEntityTypeConfiguration<SitePage>
{
    public void Configure(EntityTypeBuilder<SitePage> b)
    {
        b.HasIndex(x => new { x.WebsiteId, x.Key }).IsUnique().HasDatabaseName("IX_SitePages_WebsiteId_Key").HasFilter("[DeletedAt] IS NULL");
    }
}
