/*
 * Reverses this schema change by dropping the SiteFormSubmissions table and removing the Layout
 * column from SiteBlocks.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Cyvidex.Data.Migrations
{
    /// <inheritdoc />
    public partial class AddSiteBlockLayoutAndFormSubmissions : Migration
    {
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable("SiteFormSubmissions");

            // Any stored layout values are lost when this column is dropped.
            migrationBuilder.DropColumn("Layout", "SiteBlocks");
        }
    }
}
