/*
 * Records a staff member as eligible for a bookable service at most once among non-deleted rows.
 * After a soft delete, the same pair can be added again.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Cyvidex.Domain.Entities;

namespace Cyvidex.Data.Configurations;

internal sealed class ServiceStaffEligibilityConfiguration : IEntityTypeConfiguration<ServiceStaffEligibility>
{
    public void Configure(EntityTypeBuilder<ServiceStaffEligibility> b)
    {
        b.HasIndex(x => new { x.BookableServiceId, x.StaffUserId }).IsUnique()
            .HasDatabaseName("IX_ServiceStaffEligibilities_BookableServiceId_StaffUserId").HasFilter("[DeletedAt] IS NULL");
    }
}
