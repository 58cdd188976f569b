/*
 * Adds three consent columns to the SiteFormSubmissions table when applied, and drops the same
 * three when rolled back.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Cyvidex.Data.Migrations;

/// <inheritdoc />
[DbContext(typeof(CyvidexDbContext))]
[Migration("20260821063721_AddSiteFormSubmissionConsent")]
public partial class AddSiteFormSubmissionConsent : Migration
{
    /// <inheritdoc />
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // Nullable with no default, so rows that existed before this migration get a null consent
        // time.
        migrationBuilder.AddColumn<DateTimeOffset>(
            name: "ConsentAt",
            table: "SiteFormSubmissions",
            type: "datetimeoffset",
            nullable: true);

        // A non-nullable column needs a default to fill existing rows, so every earlier submission
        // reads as false.
        migrationBuilder.AddColumn<bool>(
            name: "ConsentGiven",
            table: "SiteFormSubmissions",
            type: "bit",
            nullable: false,
            defaultValue: false);

        // The column type and maxLength both state the 2000-character limit and should be changed
        // together.
        migrationBuilder.AddColumn<string>(
            name: "ConsentText",
            table: "SiteFormSubmissions",
            type: "nvarchar(2000)",
            maxLength: 2000,
            nullable: true);
    }

    /// <inheritdoc />
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Dropping the columns discards any consent data they held; reapplying Up afterwards
        // leaves ConsentGiven false on every row.
        migrationBuilder.DropColumn(
            name: "ConsentAt",
            table: "SiteFormSubmissions");

        migrationBuilder.DropColumn(
            name: "ConsentGiven",
            table: "SiteFormSubmissions");

        migrationBuilder.DropColumn(
            name: "ConsentText",
            table: "SiteFormSubmissions");
    }
}
