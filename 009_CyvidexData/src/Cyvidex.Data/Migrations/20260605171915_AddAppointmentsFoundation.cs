/*
 * Rolls the database back by dropping eleven booking-related tables (appointments, services, staff
 * schedules and resources) and then removing the TimeZoneId column from Organizations. EF Core
 * runs this Down method when the migration is reverted.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Cyvidex.Data.Migrations
{
    /// <inheritdoc />
    public partial class AddAppointmentsFoundation : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Each DropTable is its own operation, run in the order written, and any rows stored
            // in these tables are lost rather than moved elsewhere.
            migrationBuilder.DropTable(
                name: "AppointmentItemAddOns");

            migrationBuilder.DropTable(
                name: "AppointmentResourceReservations");

            migrationBuilder.DropTable(
                name: "ServiceResourceRequirements");

            migrationBuilder.DropTable(
                name: "ServiceStaffEligibilities");

            migrationBuilder.DropTable(
                name: "StaffScheduleExceptions");

            migrationBuilder.DropTable(
                name: "StaffWorkingHours");

            migrationBuilder.DropTable(
                name: "ServiceAddOns");

            migrationBuilder.DropTable(
                name: "AppointmentItems");

            migrationBuilder.DropTable(
                name: "BookableResources");

            migrationBuilder.DropTable(
                name: "Appointments");

            migrationBuilder.DropTable(
                name: "BookableServices");

            // The column is removed only after all eleven tables are gone, and this discards every
            // stored time zone value on Organizations rows.
            migrationBuilder.DropColumn(
                name: "TimeZoneId",
                table: "Organizations");
        }
    }
}
