/*
 * Reverses the appointment-packages schema change by dropping the foreign key from
 * AppointmentItems, the three package tables, then the index and the two coverage columns on
 * AppointmentItems.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Cyvidex.Data.Migrations
{
    /// <inheritdoc />
    public partial class AddAppointmentPackages : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The constraint goes first because MemberPackages cannot be dropped while
            // AppointmentItems still references it.
            migrationBuilder.DropForeignKey(
                name: "FK_AppointmentItems_MemberPackages_CoveredByMemberPackageId",
                table: "AppointmentItems");

            migrationBuilder.DropTable(
                name: "MemberPackages");

            migrationBuilder.DropTable(
                name: "PackageEntitlements");

            migrationBuilder.DropTable(
                name: "MembershipPackages");

            // The index is removed before the CoveredByMemberPackageId column it covers is
            // dropped.
            migrationBuilder.DropIndex(
                name: "IX_AppointmentItems_CoveredByMemberPackageId",
                table: "AppointmentItems");

            migrationBuilder.DropColumn(
                name: "CoveredByMemberPackageId",
                table: "AppointmentItems");

            migrationBuilder.DropColumn(
                name: "IsCovered",
                table: "AppointmentItems");
        }
    }
}
