/*
 * Replaces nine unique indexes on health-data tables so that their uniqueness covers every row,
 * not only rows whose DeletedAt is null; Down puts the filtered versions back. Each index keeps
 * its name and key columns, and only the filter clause changes. Because a table cannot hold two
 * indexes with the same name, each index is dropped before it is recreated. After Up, a row with
 * DeletedAt set still holds its key, so inserting a live row with the same key is rejected.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Cyvidex.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(CyvidexDbContext))]
    [Migration("20260713064951_UnfilterHealthDedupUniqueIndexes")]
    public partial class UnfilterHealthDedupUniqueIndexes : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // All nine drops run before any create so that the creates below can reuse the same
            // index names. The order among the tables does not matter, because none of these
            // indexes depends on another.
            migrationBuilder.DropIndex(
                name: "IX_WithingsBodyCompositions_UserId_ExternalId",
                table: "WithingsBodyCompositions");

            migrationBuilder.DropIndex(
                name: "IX_NutritionEntries_UserId_ExternalId",
                table: "NutritionEntries");

            migrationBuilder.DropIndex(
                name: "IX_HealthMetricHours_UserId_Type_HourStartUtc_Source",
                table: "HealthMetricHours");

            migrationBuilder.DropIndex(
                name: "IX_HealthActivitySessions_UserId_ExternalId",
                table: "HealthActivitySessions");

            migrationBuilder.DropIndex(
                name: "IX_GlucoseReadings_UserId_MeasuredAt_Source",
                table: "GlucoseReadings");

            migrationBuilder.DropIndex(
                name: "IX_ElectrocardiogramReadings_UserId_ExternalId",
                table: "ElectrocardiogramReadings");

            migrationBuilder.DropIndex(
                name: "IX_CycleEntries_UserId_ExternalId",
                table: "CycleEntries");

            migrationBuilder.DropIndex(
                name: "IX_BloodPressureReadings_UserId_ExternalId",
                table: "BloodPressureReadings");

            migrationBuilder.DropIndex(
                name: "IX_AppleActivitySummaries_UserId_ActivityDate",
                table: "AppleActivitySummaries");

            // With no filter argument, the index and its uniqueness check cover all rows. Creation
            // fails if the table already has two rows with the same key where at least one has
            // DeletedAt set. For example, a soft-deleted row and a live row might both have UserId
            // 7 and ExternalId "abc". The old filter indexed only the live row, but now the two
            // collide, so such pairs must be resolved before Up runs.
            migrationBuilder.CreateIndex(
                name: "IX_WithingsBodyCompositions_UserId_ExternalId",
                table: "WithingsBodyCompositions",
                columns: new[] { "UserId", "ExternalId" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_NutritionEntries_UserId_ExternalId",
                table: "NutritionEntries",
                columns: new[] { "UserId", "ExternalId" },
                unique: true);

            // The key has four columns. It allows at most one row per user, metric Type,
            // HourStartUtc and Source, and soft-deleted rows now count toward that limit.
            migrationBuilder.CreateIndex(
                name: "IX_HealthMetricHours_UserId_Type_HourStartUtc_Source",
                table: "HealthMetricHours",
                columns: new[] { "UserId", "Type", "HourStartUtc", "Source" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_HealthActivitySessions_UserId_ExternalId",
                table: "HealthActivitySessions",
                columns: new[] { "UserId", "ExternalId" },
                unique: true);

            // Glucose readings are deduplicated on MeasuredAt and Source rather than on an
            // external id. After this change, one user cannot have two rows from the same source
            // at the same MeasuredAt, even if one of them is marked deleted.
            migrationBuilder.CreateIndex(
                name: "IX_GlucoseReadings_UserId_MeasuredAt_Source",
                table: "GlucoseReadings",
                columns: new[] { "UserId", "MeasuredAt", "Source" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_ElectrocardiogramReadings_UserId_ExternalId",
                table: "ElectrocardiogramReadings",
                columns: new[] { "UserId", "ExternalId" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_CycleEntries_UserId_ExternalId",
                table: "CycleEntries",
                columns: new[] { "UserId", "ExternalId" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_BloodPressureReadings_UserId_ExternalId",
                table: "BloodPressureReadings",
                columns: new[] { "UserId", "ExternalId" },
                unique: true);

            // Each user gets one summary row per ActivityDate, whether or not that row is marked
            // deleted.
            migrationBuilder.CreateIndex(
                name: "IX_AppleActivitySummaries_UserId_ActivityDate",
                table: "AppleActivitySummaries",
                columns: new[] { "UserId", "ActivityDate" },
                unique: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down mirrors Up in the same table order. It drops each unfiltered index by name
            // first, then recreates it with the filter.
            migrationBuilder.DropIndex(
                name: "IX_WithingsBodyCompositions_UserId_ExternalId",
                table: "WithingsBodyCompositions");

            migrationBuilder.DropIndex(
                name: "IX_NutritionEntries_UserId_ExternalId",
                table: "NutritionEntries");

            migrationBuilder.DropIndex(
                name: "IX_HealthMetricHours_UserId_Type_HourStartUtc_Source",
                table: "HealthMetricHours");

            migrationBuilder.DropIndex(
                name: "IX_HealthActivitySessions_UserId_ExternalId",
                table: "HealthActivitySessions");

            migrationBuilder.DropIndex(
                name: "IX_GlucoseReadings_UserId_MeasuredAt_Source",
                table: "GlucoseReadings");

            migrationBuilder.DropIndex(
                name: "IX_ElectrocardiogramReadings_UserId_ExternalId",
                table: "ElectrocardiogramReadings");

            migrationBuilder.DropIndex(
                name: "IX_CycleEntries_UserId_ExternalId",
                table: "CycleEntries");

            migrationBuilder.DropIndex(
                name: "IX_BloodPressureReadings_UserId_ExternalId",
                table: "BloodPressureReadings");

            migrationBuilder.DropIndex(
                name: "IX_AppleActivitySummaries_UserId_ActivityDate",
                table: "AppleActivitySummaries");

            // The filter "[DeletedAt] IS NULL" limits the index, and so the uniqueness check, to
            // rows without a DeletedAt value. Any data valid under the unfiltered index is also
            // valid here, because the filtered rows are a subset of all rows. So rolling back
            // cannot fail on duplicate keys. After rollback, a soft-deleted row may again share
            // its key with a live row.
            migrationBuilder.CreateIndex(
                name: "IX_WithingsBodyCompositions_UserId_ExternalId",
                table: "WithingsBodyCompositions",
                columns: new[] { "UserId", "ExternalId" },
                unique: true,
                filter: "[DeletedAt] IS NULL");

            migrationBuilder.CreateIndex(
                name: "IX_NutritionEntries_UserId_ExternalId",
                table: "NutritionEntries",
                columns: new[] { "UserId", "ExternalId" },
                unique: true,
                filter: "[DeletedAt] IS NULL");

            migrationBuilder.CreateIndex(
                name: "IX_HealthMetricHours_UserId_Type_HourStartUtc_Source",
                table: "HealthMetricHours",
                columns: new[] { "UserId", "Type", "HourStartUtc", "Source" },
                unique: true,
                filter: "[DeletedAt] IS NULL");

            migrationBuilder.CreateIndex(
                name: "IX_HealthActivitySessions_UserId_ExternalId",
                table: "HealthActivitySessions",
                columns: new[] { "UserId", "ExternalId" },
                unique: true,
                filter: "[DeletedAt] IS NULL");

            // Under this filter, a deleted glucose reading no longer blocks a new reading with the
            // same UserId, MeasuredAt and Source.
            migrationBuilder.CreateIndex(
                name: "IX_GlucoseReadings_UserId_MeasuredAt_Source",
                table: "GlucoseReadings",
                columns: new[] { "UserId", "MeasuredAt", "Source" },
                unique: true,
                filter: "[DeletedAt] IS NULL");

            migrationBuilder.CreateIndex(
                name: "IX_ElectrocardiogramReadings_UserId_ExternalId",
                table: "ElectrocardiogramReadings",
                columns: new[] { "UserId", "ExternalId" },
                unique: true,
                filter: "[DeletedAt] IS NULL");

            migrationBuilder.CreateIndex(
                name: "IX_CycleEntries_UserId_ExternalId",
                table: "CycleEntries",
                columns: new[] { "UserId", "ExternalId" },
                unique: true,
                filter: "[DeletedAt] IS NULL");

            migrationBuilder.CreateIndex(
                name: "IX_BloodPressureReadings_UserId_ExternalId",
                table: "BloodPressureReadings",
                columns: new[] { "UserId", "ExternalId" },
                unique: true,
                filter: "[DeletedAt] IS NULL");

            // This is the last of the nine restorations. Once it completes, every index has the
            // same filter it had before Up ran.
            migrationBuilder.CreateIndex(
                name: "IX_AppleActivitySummaries_UserId_ActivityDate",
                table: "AppleActivitySummaries",
                columns: new[] { "UserId", "ActivityDate" },
                unique: true,
                filter: "[DeletedAt] IS NULL");
        }
    }
}
