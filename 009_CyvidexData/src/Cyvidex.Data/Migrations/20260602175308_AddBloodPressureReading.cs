/*
 * Reverting this migration drops the BloodPressureReadings table.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Cyvidex.Data.Migrations
{
    public partial class AddBloodPressureReading : Migration
    {
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Any stored readings are deleted along with the table.
            migrationBuilder.DropTable(name: "BloodPressureReadings");
        }
    }
}
