/*
 * Rolls back the medication plan schema by dropping four medication tables one after another.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Cyvidex.Data.Migrations
{
    /// <inheritdoc />
    public partial class Medication_Plan : Migration
    {
        /// <summary>
        /// EF Core runs this when the migration is reverted, so all rows in these tables are lost.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "MedicationPlanEntries");

            migrationBuilder.DropTable(
                name: "MedicationPlanShares");

            migrationBuilder.DropTable(
                name: "MedicationCategories");

            // MedicationPlans is dropped last, after the other three tables.
            migrationBuilder.DropTable(
                name: "MedicationPlans");
        }
    }
}
