/*
 * Keeps ticket numbers unique among non-deleted tickets and makes RowVersion the concurrency
 * token, so a stale update to a ticket fails instead of overwriting.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Cyvidex.Domain.Entities;

namespace Cyvidex.Data.Configurations;

internal sealed class SupportTicketConfiguration : IEntityTypeConfiguration<SupportTicket>
{
    public void Configure(EntityTypeBuilder<SupportTicket> b)
    {
        b.HasIndex(x => x.TicketNumber).IsUnique().HasDatabaseName("IX_SupportTickets_TicketNumber").HasFilter("[DeletedAt] IS NULL");
        b.Property(x => x.RowVersion).IsRowVersion();
    }
}
