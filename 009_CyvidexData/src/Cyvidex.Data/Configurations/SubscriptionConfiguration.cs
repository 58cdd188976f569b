/*
 * Lets an organization hold one non-deleted subscription; the current one must be soft-deleted
 * before another can be inserted.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Cyvidex.Domain.Entities;

namespace Cyvidex.Data.Configurations;

internal sealed class SubscriptionConfiguration : IEntityTypeConfiguration<Subscription>
{
    public void Configure(EntityTypeBuilder<Subscription> b)
    {
        b.HasIndex(x => x.OrganizationId).IsUnique().HasDatabaseName("IX_Subscriptions_OrganizationId").HasFilter("[DeletedAt] IS NULL");
    }
}
