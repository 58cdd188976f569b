/*
 * Entity Framework Core migration that, when applied, drops four tables and all rows in them, one
 * after another in the listed order; its Down method is empty, so reverting it makes no schema
 * change.
 */
using Cyvidex.Data;
using Microsoft.EntityFrameworkCore;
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
            // Each DropTable call adds one drop operation to the migration, and the operations run
            // in call order.
            migrationBuilder.DropTable(
                name: "AppPromoCodes");

            migrationBuilder.DropTable(
                name: "SectionClientAssignments");

            migrationBuilder.DropTable(
                name: "WellnessProfiles");

            migrationBuilder.DropTable(
                name: "WorkHubSections");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
