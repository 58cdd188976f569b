/*
 * Undoes a schema migration: its Down step drops six fitness tables, one DropTable call each,
 * running in the order written.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;

#nullable disable

namespace Cyvidex.Data.Migrations
{
    /// <inheritdoc />
    public partial class Fitness_Content : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "BodyMetrics");

            migrationBuilder.DropTable(
                name: "EarnedAchievements");

            migrationBuilder.DropTable(
                name: "WorkoutSets");

            // Achievements is dropped only after EarnedAchievements, and ExerciseCatalogItems and
            // WorkoutSessions only after WorkoutSets.
            migrationBuilder.DropTable(
                name: "Achievements");

            migrationBuilder.DropTable(
                name: "ExerciseCatalogItems");

            migrationBuilder.DropTable(
                name: "WorkoutSessions");
        }
    }
}
