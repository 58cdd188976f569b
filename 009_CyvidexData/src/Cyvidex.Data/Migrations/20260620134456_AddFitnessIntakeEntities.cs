/*
 * Rolls back this Entity Framework Core migration by dropping five tables of gym and PT consents,
 * fitness profiles and preferred trainers.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Migrations.Operations;
using Cyvidex.Data;

#nullable disable

namespace Cyvidex.Data.Migrations
{
    public partial class AddFitnessIntakeEntities : Migration
    {
        /// <summary>
        /// Runs when the database is moved back past this migration; each DropTable deletes its
        /// table with all rows, so that data is lost.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(name: "GymConsents");

            migrationBuilder.DropTable(name: "GymFitnessProfiles");

            migrationBuilder.DropTable(name: "PtConsents");

            migrationBuilder.DropTable(name: "PtFitnessProfiles");

            migrationBuilder.DropTable(name: "PtPreferredTrainers");
        }
    }
}
