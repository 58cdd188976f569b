/*
 * Reverts this schema migration by dropping the PtSessions and PtTrainerWorkingHours tables.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Cyvidex.Data.Migrations
{
    /// <inheritdoc />
    public partial class AddPtSessions : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "PtSessions");

            // Dropping a table deletes its rows, so rolling back discards any stored working-hours
            // data.
            migrationBuilder.DropTable(
                name: "PtTrainerWorkingHours");
        }
    }
}
