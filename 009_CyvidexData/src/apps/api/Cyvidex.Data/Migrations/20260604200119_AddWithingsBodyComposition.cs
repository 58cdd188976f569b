/*
 * Rolls back a schema migration by dropping the Withings body-composition and OAuth-state tables.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Cyvidex.Data;

#nullable disable

namespace Cyvidex.Data.Migrations
{
    public partial class AddWithingsBodyComposition : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping a table also deletes every row stored in it, so rolling back loses that
            // data.
            migrationBuilder.DropTable(
                name: "WithingsBodyCompositions");

            migrationBuilder.DropTable(
                name: "WithingsOAuthStates");
        }
    }
}
