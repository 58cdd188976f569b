/*
 * Rolls back this migration by dropping three wellness tables.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace Cyvidex.Data.Migrations
{
    public partial class Wellness_Catalogue : Migration
    {
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Tables are dropped in this fixed order, each with all its data.
            migrationBuilder.DropTable(name: "WellnessAppointments");
            migrationBuilder.DropTable(name: "WellnessServiceShares");
            migrationBuilder.DropTable(name: "WellnessServices");
        }
    }
}
