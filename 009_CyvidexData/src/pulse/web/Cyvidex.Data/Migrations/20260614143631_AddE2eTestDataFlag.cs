/*
 * Adds a non-nullable boolean flag to the Users and Organizations tables, with a filtered index on
 * each, and removes both again on rollback. Up creates the columns before the indexes that
 * reference them. Down undoes this in reverse.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Cyvidex.Data;

#nullable disable

namespace Cyvidex.Data.Migrations
{
    [DbContext(typeof(CyvidexDbContext))]
    [Migration("20260614143631_AddE2eTestDataFlag")]
    public partial class AddE2eTestDataFlag : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The default of false gives existing rows a value, since the column is NOT NULL.
            migrationBuilder.AddColumn<bool>(
                name: "IsE2eTestData",
                table: "Users",
                type: "bit",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<bool>(
                name: "IsE2eTestData",
                table: "Organizations",
                type: "bit",
                nullable: false,
                defaultValue: false);

            // The filter keeps only rows with the flag set to 1 in the index, so the index stays
            // small when few rows are flagged.
            migrationBuilder.CreateIndex(
                name: "IX_Users_IsE2eTestData",
                table: "Users",
                column: "IsE2eTestData",
                filter: "[IsE2eTestData] = 1");

            migrationBuilder.CreateIndex(
                name: "IX_Organizations_IsE2eTestData",
                table: "Organizations",
                column: "IsE2eTestData",
                filter: "[IsE2eTestData] = 1");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The indexes are dropped first because SQL Server refuses to drop a column that an
            // index still references.
            migrationBuilder.DropIndex(
                name: "IX_Users_IsE2eTestData",
                table: "Users");

            migrationBuilder.DropIndex(
                name: "IX_Organizations_IsE2eTestData",
                table: "Organizations");

            migrationBuilder.DropColumn(
                name: "IsE2eTestData",
                table: "Users");

            migrationBuilder.DropColumn(
                name: "IsE2eTestData",
                table: "Organizations");
        }
    }
}
