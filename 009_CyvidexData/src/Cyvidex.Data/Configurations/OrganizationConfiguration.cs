/*
 * Keeps organization slugs unique among non-deleted rows and lets a Stripe Connect account belong
 * to only one live organization. It also adds a row version for concurrency.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Cyvidex.Domain.Entities;

namespace Cyvidex.Data.Configurations;

internal sealed class OrganizationConfiguration : IEntityTypeConfiguration<Organization>
{
    public void Configure(EntityTypeBuilder<Organization> b)
    {
        b.HasIndex(x => x.Slug).IsUnique().HasDatabaseName("IX_Organizations_Slug").HasFilter("[DeletedAt] IS NULL");
        // Null account ids are excluded, so many organizations can exist without a connected
        // account.
        b.HasIndex(x => x.StripeConnectAccountId).IsUnique().HasDatabaseName("IX_Organizations_StripeConnectAccountId")
            .HasFilter("[StripeConnectAccountId] IS NOT NULL AND [DeletedAt] IS NULL");
        b.Property(x => x.RowVersion).IsRowVersion();
    }
}
