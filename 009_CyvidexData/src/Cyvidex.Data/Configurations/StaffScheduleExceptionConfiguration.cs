/*
 * Allows one non-deleted schedule exception per organization, staff member and date. The same
 * staff member may have one per date in each organization.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Cyvidex.Domain.Entities;

namespace Cyvidex.Data.Configurations;

internal sealed class StaffScheduleExceptionConfiguration : IEntityTypeConfiguration<StaffScheduleException>
{
    public void Configure(EntityTypeBuilder<StaffScheduleException> b)
    {
        b.HasIndex(x => new { x.OrganizationId, x.StaffUserId, x.Date }).IsUnique()
            .HasDatabaseName("IX_StaffScheduleExceptions_OrganizationId_StaffUserId_Date").HasFilter("[DeletedAt] IS NULL");
    }
}
