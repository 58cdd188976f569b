/*
 * Rolls the database back past this migration by dropping the glucose reading, glucose share and
 * integration connection tables one after another.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Metadata;
using Cyvidex.Data;

#nullable disable

namespace Cyvidex.Data.Migrations
{
    public partial class AddGlucoseIntegration : Migration
    {
        /// <summary>
        /// Entity Framework Core runs this only when the migration is reverted, and any rows in
        /// these tables are lost.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "GlucoseReadings");

            migrationBuilder.DropTable(
                name: "GlucoseShares");

            migrationBuilder.DropTable(
                name: "IntegrationConnections");
        }
    }
}
