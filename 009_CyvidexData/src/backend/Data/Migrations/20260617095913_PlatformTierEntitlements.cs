/*
 * Extends the price tier table with pricing, limit, localized text and billing id columns, and
 * adds a child table that lists which features each tier grants. Up adds the columns, then creates
 * the child table with its foreign key and cascade, then adds the two indexes. Down undoes this in
 * reverse dependency order: child table first, then the index that uses Rank, then the columns.
 * The types used (nvarchar, uniqueidentifier) target SQL Server.
 */
using System;
using Cyvidex.Data;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace Cyvidex.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(CyvidexDbContext))]
    [Migration("20260617095913_PlatformTierEntitlements")]
    public partial class PlatformTierEntitlements : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Existing tier rows need a value for each new non-nullable column, so the default
            // fills them. Here every existing row starts with an empty Description until it is
            // edited.
            migrationBuilder.AddColumn<string>(
                name: "Description",
                table: "PlatformPriceTiers",
                type: "nvarchar(512)",
                maxLength: 512,
                nullable: false,
                defaultValue: "");

            migrationBuilder.AddColumn<string>(
                name: "DescriptionDe",
                table: "PlatformPriceTiers",
                type: "nvarchar(512)",
                maxLength: 512,
                nullable: false,
                defaultValue: "");

            // The nullable int columns get NULL in existing rows and need no default. What NULL
            // means for a limit is decided by code outside this migration.
            migrationBuilder.AddColumn<int>(
                name: "IncludedMembers",
                table: "PlatformPriceTiers",
                type: "int",
                nullable: true);

            migrationBuilder.AddColumn<int>(
                name: "MaxLocations",
                table: "PlatformPriceTiers",
                type: "int",
                nullable: true);

            migrationBuilder.AddColumn<int>(
                name: "MaxStaff",
                table: "PlatformPriceTiers",
                type: "int",
                nullable: true);

            // The price is stored as whole cents in an int, so 1999 stands for 19.99. The default
            // of 0 is what every existing tier holds after the upgrade.
            migrationBuilder.AddColumn<int>(
                name: "MonthlyPriceCents",
                table: "PlatformPriceTiers",
                type: "int",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<string>(
                name: "NameDe",
                table: "PlatformPriceTiers",
                type: "nvarchar(64)",
                maxLength: 64,
                nullable: false,
                defaultValue: "");

            migrationBuilder.AddColumn<int>(
                name: "PerMemberOverageCents",
                table: "PlatformPriceTiers",
                type: "int",
                nullable: true);

            // Existing rows all receive Rank 0, so they share the same rank within their Kind
            // until they are reordered.
            migrationBuilder.AddColumn<int>(
                name: "Rank",
                table: "PlatformPriceTiers",
                type: "int",
                nullable: false,
                defaultValue: 0);

            // The three billing id columns are nullable with no default, so tiers without a linked
            // product keep NULL.
            migrationBuilder.AddColumn<string>(
                name: "StripePriceIdAnnual",
                table: "PlatformPriceTiers",
                type: "nvarchar(64)",
                maxLength: 64,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "StripePriceIdMonthly",
                table: "PlatformPriceTiers",
                type: "nvarchar(64)",
                maxLength: 64,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "StripeProductId",
                table: "PlatformPriceTiers",
                type: "nvarchar(64)",
                maxLength: 64,
                nullable: true);

            // Each row grants one Feature, stored as an int, to one price tier. A tier's
            // entitlements are the set of rows carrying its Id.
            migrationBuilder.CreateTable(
                name: "PlatformTierEntitlements",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    PriceTierId = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    Feature = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PlatformTierEntitlements", x => x.Id);
                    // With Cascade, deleting a price tier also deletes all of its entitlement
                    // rows, so no orphaned grants remain.
                    table.ForeignKey(
                        name: "FK_PlatformTierEntitlements_PlatformPriceTiers_PriceTierId",
                        column: x => x.PriceTierId,
                        principalTable: "PlatformPriceTiers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // The Kind and Rank index is not unique, so the backfilled Rank 0 values and any later
            // equal ranks within a Kind do not conflict. Kind is an existing column.
            migrationBuilder.CreateIndex(
                name: "IX_PlatformPriceTiers_Kind_Rank",
                table: "PlatformPriceTiers",
                columns: new[] { "Kind", "Rank" });

            // The unique pair stops the same feature being granted twice to one tier; a second
            // insert of an identical pair fails. Because PriceTierId leads the index, it also
            // serves lookups by tier.
            migrationBuilder.CreateIndex(
                name: "IX_PlatformTierEntitlements_PriceTierId_Feature",
                table: "PlatformTierEntitlements",
                columns: new[] { "PriceTierId", "Feature" },
                unique: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the child table first also removes its foreign key and index, which frees
            // PlatformPriceTiers for the column drops below.
            migrationBuilder.DropTable(
                name: "PlatformTierEntitlements");

            // This index references Rank, and SQL Server refuses to drop a column that an index
            // still uses, so it must go before Rank is dropped.
            migrationBuilder.DropIndex(
                name: "IX_PlatformPriceTiers_Kind_Rank",
                table: "PlatformPriceTiers");

            // Dropping these columns discards whatever values they held, so running Down loses
            // that data.
            migrationBuilder.DropColumn(
                name: "Description",
                table: "PlatformPriceTiers");

            migrationBuilder.DropColumn(
                name: "DescriptionDe",
                table: "PlatformPriceTiers");

            migrationBuilder.DropColumn(
                name: "IncludedMembers",
                table: "PlatformPriceTiers");

            migrationBuilder.DropColumn(
                name: "MaxLocations",
                table: "PlatformPriceTiers");

            migrationBuilder.DropColumn(
                name: "MaxStaff",
                table: "PlatformPriceTiers");

            migrationBuilder.DropColumn(
                name: "MonthlyPriceCents",
                table: "PlatformPriceTiers");

            migrationBuilder.DropColumn(
                name: "NameDe",
                table: "PlatformPriceTiers");

            migrationBuilder.DropColumn(
                name: "PerMemberOverageCents",
                table: "PlatformPriceTiers");

            migrationBuilder.DropColumn(
                name: "Rank",
                table: "PlatformPriceTiers");

            migrationBuilder.DropColumn(
                name: "StripePriceIdAnnual",
                table: "PlatformPriceTiers");

            migrationBuilder.DropColumn(
                name: "StripePriceIdMonthly",
                table: "PlatformPriceTiers");

            migrationBuilder.DropColumn(
                name: "StripeProductId",
                table: "PlatformPriceTiers");
        }
    }
}
