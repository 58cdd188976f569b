/*
 * Rolls back an Entity Framework Core migration by dropping the PatientConsents and
 * PatientPreferredTherapists tables.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Cyvidex.Data.Migrations
{
    /// <inheritdoc />
    public partial class AddPracticeIntakeEntities : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping a table also deletes every row in it, so rolling back discards any stored
            // consent and preferred-therapist data.
            migrationBuilder.DropTable(
                name: "PatientConsents");

            migrationBuilder.DropTable(
                name: "PatientPreferredTherapists");
        }
    }
}
