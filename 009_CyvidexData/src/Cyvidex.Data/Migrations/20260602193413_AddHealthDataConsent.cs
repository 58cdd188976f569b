/*
 * Rolls back a schema change by dropping two tables, CycleEntries and then HealthDataConsents.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Cyvidex.Data.Migrations
{
    /// <inheritdoc />
    public partial class AddHealthDataConsent : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping a table also deletes all rows stored in it.
            migrationBuilder.DropTable(
                name: "CycleEntries");

            // Its stored rows are lost as well.
            migrationBuilder.DropTable(
                name: "HealthDataConsents");
        }
    }
}
