/*
 * Widens the unique key on HealthMetricHours so a user can hold one row per metric type, hour and
 * source rather than per type and hour; Down restores the narrower key.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Metadata;

#nullable disable

namespace Cyvidex.Data.Migrations
{
    [DbContext(typeof(CyvidexDbContext))]
    [Migration("20260604150603_AddSourceToHealthMetricHourKey")]
    public partial class AddSourceToHealthMetricHourKey : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // While the three-column unique index exists, rows differing only in Source would
            // still conflict, so it is dropped.
            migrationBuilder.DropIndex(
                name: "IX_HealthMetricHours_UserId_Type_HourStartUtc",
                table: "HealthMetricHours");

            migrationBuilder.CreateIndex(
                name: "IX_HealthMetricHours_UserId_Type_HourStartUtc_Source",
                table: "HealthMetricHours",
                columns: new[] { "UserId", "Type", "HourStartUtc", "Source" },
                unique: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropIndex(
                name: "IX_HealthMetricHours_UserId_Type_HourStartUtc_Source",
                table: "HealthMetricHours");

            // Recreating this index fails if rows share UserId, Type and HourStartUtc but differ
            // in Source.
            migrationBuilder.CreateIndex(
                name: "IX_HealthMetricHours_UserId_Type_HourStartUtc",
                table: "HealthMetricHours",
                columns: new[] { "UserId", "Type", "HourStartUtc" },
                unique: true);
        }
    }
}
