/*
 * Makes blog post slugs unique within one website, ignoring soft-deleted posts. Two websites may
 * share a slug, and a deleted post frees its own slug.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Cyvidex.Domain.Entities;

namespace Cyvidex.Data.Configurations;

internal sealed class SiteBlogPostConfiguration : IEntityTypeConfiguration<SiteBlogPost>
{
    public void Configure(EntityTypeBuilder<SiteBlogPost> b)
    {
        b.HasIndex(x => new { x.WebsiteId, x.Slug }).IsUnique().HasDatabaseName("IX_SiteBlogPosts_WebsiteId_Slug").HasFilter("[DeletedAt] IS NULL");
    }
}
