/*
 * EF Core migration for CyvidexDbContext whose Up step deletes three wellness tables, together
 * with every row stored in them.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Cyvidex.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(CyvidexDbContext))]
    [Migration("20260605184335_RemoveWellnessTables")]
    public partial class RemoveWellnessTables : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Appointments and service shares are dropped before WellnessServices, which goes
            // last.
            migrationBuilder.DropTable(name: "WellnessAppointments");

            migrationBuilder.DropTable(name: "WellnessServiceShares");

            migrationBuilder.DropTable(name: "WellnessServices");
        }
    }
}
