/*
 * Reverses this migration's schema change by dropping seven site tables in a fixed order, ending
 * with Websites.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Cyvidex.Data.Migrations
{
    public partial class AddCyvidexSites : Migration
    {
        /// <summary>
        /// Runs when the database is rolled back past this migration; each table is dropped with
        /// its rows, so a rollback deletes all stored site data.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "SiteBlocks");

            migrationBuilder.DropTable(
                name: "SiteBlogPosts");

            migrationBuilder.DropTable(
                name: "SiteCourses");

            migrationBuilder.DropTable(
                name: "SiteMedia");

            migrationBuilder.DropTable(
                name: "SiteTeamMembers");

            migrationBuilder.DropTable(
                name: "SitePages");

            migrationBuilder.DropTable(
                name: "Websites");
        }
    }
}
