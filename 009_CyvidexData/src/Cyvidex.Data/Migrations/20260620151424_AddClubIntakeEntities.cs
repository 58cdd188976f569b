/*
 * Rolls back the club intake schema by dropping four tables when Entity Framework Core reverts
 * this migration.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Cyvidex.Data.Migrations
{
    /// <inheritdoc />
    public partial class AddClubIntakeEntities : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping a table discards every row in it, so reverting loses stored club intake
            // data.
            migrationBuilder.DropTable(
                name: "ClubConsents");

            migrationBuilder.DropTable(
                name: "ClubMemberActivityInterests");

            migrationBuilder.DropTable(
                name: "ClubMemberProfiles");

            migrationBuilder.DropTable(
                name: "ClubPreferredCoaches");
        }
    }
}
