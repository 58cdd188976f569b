/*
 * Reverts the three-tier model migration: when Entity Framework Core rolls this migration back,
 * Down drops twelve tables one by one in the fixed order written here.
 */
#nullable disable

using Microsoft.EntityFrameworkCore.Migrations;

#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace Cyvidex.Data.Migrations
{
    /// <inheritdoc />
    public partial class Initial_ThreeTierModel : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Each DropTable deletes the table together with all of its rows; nothing is saved or
            // copied out beforehand.
            migrationBuilder.DropTable(
                name: "GymMemberships");

            migrationBuilder.DropTable(
                name: "Invoices");

            migrationBuilder.DropTable(
                name: "NutritionPlanMeals");

            migrationBuilder.DropTable(
                name: "PlanShares");

            migrationBuilder.DropTable(
                name: "TrainingPlanExercises");

            migrationBuilder.DropTable(
                name: "Translations");

            migrationBuilder.DropTable(
                name: "Subscriptions");

            migrationBuilder.DropTable(
                name: "NutritionPlans");

            migrationBuilder.DropTable(
                name: "TrainingPlans");

            migrationBuilder.DropTable(
                name: "PlatformPriceTiers");

            // Gyms is removed only after GymMemberships, which was dropped first.
            migrationBuilder.DropTable(
                name: "Gyms");

            // Users goes last, after every other table in this method has been removed.
            migrationBuilder.DropTable(
                name: "Users");
        }
    }
}
