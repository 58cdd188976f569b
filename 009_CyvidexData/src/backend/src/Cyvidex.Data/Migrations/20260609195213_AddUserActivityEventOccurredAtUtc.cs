/*
 * Changes the OccurredAt column of UserActivityEvents between an offset-aware datetimeoffset and a
 * plain datetime2 column: Up moves to datetime2 and Down restores datetimeoffset, both keeping the
 * column non-nullable.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Cyvidex.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(CyvidexDbContext))]
    [Migration("20260609195213_AddUserActivityEventOccurredAtUtc")]
    public partial class AddUserActivityEventOccurredAtUtc : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Existing rows are converted in place, and the offset part of each stored value is
            // not kept in the datetime2 column.
            migrationBuilder.AlterColumn<DateTime>(
                name: "OccurredAt",
                table: "UserActivityEvents",
                type: "datetime2",
                nullable: false,
                oldClrType: typeof(DateTimeOffset),
                oldType: "datetimeoffset");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Reversal cannot recover offsets dropped by Up, because datetime2 values carry none.
            migrationBuilder.AlterColumn<DateTimeOffset>(
                name: "OccurredAt",
                table: "UserActivityEvents",
                type: "datetimeoffset",
                nullable: false,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");
        }
    }
}
