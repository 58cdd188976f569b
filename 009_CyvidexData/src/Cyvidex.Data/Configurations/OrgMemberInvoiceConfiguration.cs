/*
 * Makes each Stripe invoice id unique among the invoices that have one. Rows without a Stripe id
 * are left out of the index, so any number of them can have null.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Cyvidex.Domain.Entities;

namespace Cyvidex.Data.Configurations;

internal sealed class OrgMemberInvoiceConfiguration : IEntityTypeConfiguration<OrgMemberInvoice>
{
    public void Configure(EntityTypeBuilder<OrgMemberInvoice> b)
    {
        b.HasIndex(x => x.StripeInvoiceId).IsUnique().HasDatabaseName("IX_OrganizationMemberInvoices_StripeInvoiceId").HasFilter("[StripeInvoiceId] IS NOT NULL");
    }
}
