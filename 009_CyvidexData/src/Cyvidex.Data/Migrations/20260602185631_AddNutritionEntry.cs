/*
 * Entity Framework Core migration tied to CyvidexDbContext; its rollback step removes the
 * NutritionEntries table.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Cyvidex.Data;

#nullable disable

namespace Cyvidex.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(CyvidexDbContext))]
    [Migration("20260602185631_AddNutritionEntry")]
    public partial class AddNutritionEntry : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table also deletes every row stored in it, so reverting this migration
            // loses that data.
            migrationBuilder.DropTable(
                name: "NutritionEntries");
        }
    }
}
