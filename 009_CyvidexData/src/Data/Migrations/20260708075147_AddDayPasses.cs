/*
 * Rolls back the day-pass schema by dropping the DayPasses table and then the GymDayPassOptions
 * table.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Cyvidex.Data.Migrations
{
    /// <inheritdoc />
    public partial class AddDayPasses : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "DayPasses");

            // Dropping a table deletes its rows, so this rollback loses all stored options.
            migrationBuilder.DropTable(
                name: "GymDayPassOptions");
        }
    }
}
