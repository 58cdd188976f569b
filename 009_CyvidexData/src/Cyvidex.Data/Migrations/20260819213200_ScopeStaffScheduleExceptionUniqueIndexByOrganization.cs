/*
 * Moves the uniqueness rule on StaffScheduleExceptions from per staff user and date to per
 * organization, staff user and date, counting only rows whose DeletedAt is null. Up swaps the
 * indexes in that direction, and Down restores the earlier pair.
 */
#nullable disable

using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Cyvidex.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(CyvidexDbContext))]
    [Migration("20260819213200_ScopeStaffScheduleExceptionUniqueIndexByOrganization")]
    public partial class ScopeStaffScheduleExceptionUniqueIndexByOrganization : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The new composite index leads with OrganizationId, so it can serve lookups on that
            // column alone.
            migrationBuilder.DropIndex(
                name: "IX_StaffScheduleExceptions_OrganizationId",
                table: "StaffScheduleExceptions");

            // Once this is gone, one staff user and date may have a live exception in each
            // organization, for example one in organization A and one in B.
            migrationBuilder.DropIndex(
                name: "IX_StaffScheduleExceptions_StaffUserId_Date",
                table: "StaffScheduleExceptions");

            // Soft-deleted rows fall outside the filter, so a deleted exception never blocks a new
            // one with the same key.
            migrationBuilder.CreateIndex(
                name: "IX_StaffScheduleExceptions_OrganizationId_StaffUserId_Date",
                table: "StaffScheduleExceptions",
                columns: new[] { "OrganizationId", "StaffUserId", "Date" },
                unique: true,
                filter: "[DeletedAt] IS NULL");

            // Keeps an index whose leading column is StaffUserId, which the composite index cannot
            // give.
            migrationBuilder.CreateIndex(
                name: "IX_StaffScheduleExceptions_StaffUserId",
                table: "StaffScheduleExceptions",
                column: "StaffUserId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropIndex(
                name: "IX_StaffScheduleExceptions_OrganizationId_StaffUserId_Date",
                table: "StaffScheduleExceptions");

            migrationBuilder.DropIndex(
                name: "IX_StaffScheduleExceptions_StaffUserId",
                table: "StaffScheduleExceptions");

            migrationBuilder.CreateIndex(
                name: "IX_StaffScheduleExceptions_OrganizationId",
                table: "StaffScheduleExceptions",
                column: "OrganizationId");

            // Creating this fails if live duplicates of one staff user and date now exist across
            // organizations.
            migrationBuilder.CreateIndex(
                name: "IX_StaffScheduleExceptions_StaffUserId_Date",
                table: "StaffScheduleExceptions",
                columns: new[] { "StaffUserId", "Date" },
                unique: true,
                filter: "[DeletedAt] IS NULL");
        }
    }
}
