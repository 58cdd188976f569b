/*
 * Swaps twenty-two unique indexes on user, organization, website, booking, health and integration
 * tables for filtered versions that count only rows whose DeletedAt is NULL. Up runs in two
 * phases: it drops every old index by name, then recreates each one under the same name with the
 * same columns and uniqueness, adding the filter. The three nullable columns join an IS NOT NULL
 * test on the column itself to the DeletedAt test. Down repeats the two phases the other way
 * round. Because every index name is reused, each drop has to run before the create of the same
 * name.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Cyvidex.Data.Migrations
{
    /// <summary>
    /// Recreates unique indexes with a filtered clause so a soft-deleted slot
    /// frees up the value for a fresh active row — e.g. soft-deleting a
    /// <c>BloodPressureReadings</c> row no longer blocks a re-insert with the
    /// same <c>UserId</c> and <c>ExternalId</c>.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Filter shape: <c>"[ColumnName] IS NOT NULL AND [DeletedAt] IS NULL"</c>
    /// — the nullable columns (e.g. <c>Users.Email</c>,
    /// <c>Organizations.StripeConnectAccountId</c>) keep the legacy NULL-skip
    /// behavior, AND the index also excludes soft-deleted rows.
    /// </para>
    ///
    /// <para>
    /// All other recreated indexes carry the plain
    /// <c>[DeletedAt] IS NULL</c> filter.
    /// </para>
    /// </remarks>
    public partial class AddSoftDeleteFilterToUniqueIndexes : Migration
    {
        /// <summary>
        /// Drop legacy unfiltered unique indexes, recreate with the
        /// <c>[DeletedAt] IS NULL</c> filter so soft-deletes release the slot.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // ── Drop legacy unfiltered unique indexes (22) ─────────────────

            // Nullable natural-key columns (NULL-skip)
            migrationBuilder.DropIndex("IX_Users_AuthSubject", "Users");
            // From here until Email and AuthSubject are recreated at the end of Up, nothing
            // enforces uniqueness on these Users columns. All drops are issued before any create,
            // so the old names are free when the new indexes take them.
            migrationBuilder.DropIndex("IX_Users_Email", "Users");
            // Organizations loses two indexes in this phase: StripeConnectAccountId here and Slug
            // in the single-column group. Both are rebuilt later under the same names.
            migrationBuilder.DropIndex("IX_Organizations_StripeConnectAccountId", "Organizations");

            // Composite DeletedAt-bearing
            migrationBuilder.DropIndex("IX_StaffScheduleExceptions_StaffUserId_Date", "StaffScheduleExceptions");
            migrationBuilder.DropIndex("IX_ServiceStaffEligibilities_BookableServiceId_StaffUserId", "ServiceStaffEligibilities");
            migrationBuilder.DropIndex("IX_AppleActivitySummaries_UserId_ActivityDate", "AppleActivitySummaries");
            // This is the BloodPressureReadings pair from the class summary. It returns with its
            // column order unchanged, UserId then ExternalId, so lookups that lead with UserId
            // keep an index whose first column is UserId.
            migrationBuilder.DropIndex("IX_BloodPressureReadings_UserId_ExternalId", "BloodPressureReadings");
            migrationBuilder.DropIndex("IX_CycleEntries_UserId_ExternalId", "CycleEntries");
            migrationBuilder.DropIndex("IX_ElectrocardiogramReadings_UserId_ExternalId", "ElectrocardiogramReadings");
            // GlucoseReadings has no ExternalId column in its key. Its uniqueness covers the whole
            // UserId, MeasuredAt and Source tuple.
            migrationBuilder.DropIndex("IX_GlucoseReadings_UserId_MeasuredAt_Source", "GlucoseReadings");
            migrationBuilder.DropIndex("IX_HealthActivitySessions_UserId_ExternalId", "HealthActivitySessions");
            // This is the widest key in the migration, four columns. It is recreated later in the
            // same column order.
            migrationBuilder.DropIndex("IX_HealthMetricHours_UserId_Type_HourStartUtc_Source", "HealthMetricHours");
            migrationBuilder.DropIndex("IX_IntegrationConnections_UserId_Provider", "IntegrationConnections");
            migrationBuilder.DropIndex("IX_NutritionEntries_UserId_ExternalId", "NutritionEntries");
            migrationBuilder.DropIndex("IX_SitePages_WebsiteId_Key", "SitePages");
            migrationBuilder.DropIndex("IX_SiteBlogPosts_WebsiteId_Slug", "SiteBlogPosts");
            migrationBuilder.DropIndex("IX_WithingsBodyCompositions_UserId_ExternalId", "WithingsBodyCompositions");

            // Single-column natural-key columns
            migrationBuilder.DropIndex("IX_Websites_OrganizationId", "Websites");
            // Websites carries two single-column uniques, OrganizationId and Slug. Both are
            // dropped and later rebuilt separately.
            migrationBuilder.DropIndex("IX_Websites_Slug", "Websites");
            migrationBuilder.DropIndex("IX_SupportTickets_TicketNumber", "SupportTickets");
            // Under the old index, each OrganizationId could appear only once in Subscriptions,
            // deleted rows included.
            migrationBuilder.DropIndex("IX_Subscriptions_OrganizationId", "Subscriptions");
            migrationBuilder.DropIndex("IX_Organizations_Slug", "Organizations");

            // ── Recreate with filter ───────────────────────────────────────

            // Cycle tracking
            migrationBuilder.CreateIndex("IX_CycleEntries_UserId_ExternalId", "CycleEntries",
                new[] { "UserId", "ExternalId" }, unique: true, filter: "[DeletedAt] IS NULL");

            // Website / Booking (single-column natural keys)
            migrationBuilder.CreateIndex("IX_Websites_OrganizationId", "Websites",
                "OrganizationId", unique: true, filter: "[DeletedAt] IS NULL");
            // With the filter, a slug held only by soft-deleted Websites rows can be taken by a
            // new active row.
            migrationBuilder.CreateIndex("IX_Websites_Slug", "Websites",
                "Slug", unique: true, filter: "[DeletedAt] IS NULL");
            migrationBuilder.CreateIndex("IX_SupportTickets_TicketNumber", "SupportTickets",
                "TicketNumber", unique: true, filter: "[DeletedAt] IS NULL");
            // With the filter, an organization can hold one active Subscriptions row and any
            // number of soft-deleted ones.
            migrationBuilder.CreateIndex("IX_Subscriptions_OrganizationId", "Subscriptions",
                "OrganizationId", unique: true, filter: "[DeletedAt] IS NULL");
            migrationBuilder.CreateIndex("IX_Organizations_Slug", "Organizations",
                "Slug", unique: true, filter: "[DeletedAt] IS NULL");
            // Both conditions must hold for a row to enter the index. For example, two active
            // organizations with a NULL StripeConnectAccountId are both left out and do not
            // collide. An active row and a soft-deleted row sharing the same account id also
            // coexist. Two active rows with the same account id are rejected.
            migrationBuilder.CreateIndex("IX_Organizations_StripeConnectAccountId", "Organizations",
                "StripeConnectAccountId", unique: true,
                filter: "[StripeConnectAccountId] IS NOT NULL AND [DeletedAt] IS NULL");

            // Composite-key NK indexes
            migrationBuilder.CreateIndex("IX_StaffScheduleExceptions_StaffUserId_Date", "StaffScheduleExceptions",
                new[] { "StaffUserId", "Date" }, unique: true, filter: "[DeletedAt] IS NULL");
            // A staff member can be eligible once per service among active rows. Soft-deleting the
            // pairing and adding it again gives two rows, and only the new one is indexed.
            migrationBuilder.CreateIndex("IX_ServiceStaffEligibilities_BookableServiceId_StaffUserId",
                "ServiceStaffEligibilities",
                new[] { "BookableServiceId", "StaffUserId" }, unique: true, filter: "[DeletedAt] IS NULL");

            // Health + HealthMetricHour
            migrationBuilder.CreateIndex("IX_AppleActivitySummaries_UserId_ActivityDate", "AppleActivitySummaries",
                new[] { "UserId", "ActivityDate" }, unique: true, filter: "[DeletedAt] IS NULL");
            migrationBuilder.CreateIndex("IX_BloodPressureReadings_UserId_ExternalId", "BloodPressureReadings",
                new[] { "UserId", "ExternalId" }, unique: true, filter: "[DeletedAt] IS NULL");
            migrationBuilder.CreateIndex("IX_ElectrocardiogramReadings_UserId_ExternalId", "ElectrocardiogramReadings",
                new[] { "UserId", "ExternalId" }, unique: true, filter: "[DeletedAt] IS NULL");
            // Worked case: two soft-deleted readings and one active reading can share UserId,
            // MeasuredAt and Source, because only the active one enters the index. A second active
            // row with that tuple fails on insert.
            migrationBuilder.CreateIndex("IX_GlucoseReadings_UserId_MeasuredAt_Source", "GlucoseReadings",
                new[] { "UserId", "MeasuredAt", "Source" }, unique: true, filter: "[DeletedAt] IS NULL");
            // Setting DeletedAt on an indexed row takes it out of the index, which frees the key
            // for the next insert. Setting DeletedAt back to NULL puts the row back in, and that
            // update fails if another active row has taken the key in the meantime.
            migrationBuilder.CreateIndex("IX_HealthActivitySessions_UserId_ExternalId", "HealthActivitySessions",
                new[] { "UserId", "ExternalId" }, unique: true, filter: "[DeletedAt] IS NULL");
            // The column order matches the dropped index, so seeks on UserId, or on UserId and
            // Type, still have an index whose columns start with them.
            migrationBuilder.CreateIndex("IX_HealthMetricHours_UserId_Type_HourStartUtc_Source", "HealthMetricHours",
                new[] { "UserId", "Type", "HourStartUtc", "Source" }, unique: true, filter: "[DeletedAt] IS NULL");

            // Integration + Nutrition
            migrationBuilder.CreateIndex("IX_IntegrationConnections_UserId_Provider", "IntegrationConnections",
                new[] { "UserId", "Provider" }, unique: true, filter: "[DeletedAt] IS NULL");
            // NutritionEntries follows the same UserId and ExternalId pattern as the other
            // imported health records.
            migrationBuilder.CreateIndex("IX_NutritionEntries_UserId_ExternalId", "NutritionEntries",
                new[] { "UserId", "ExternalId" }, unique: true, filter: "[DeletedAt] IS NULL");

            // Site builder
            migrationBuilder.CreateIndex("IX_SitePages_WebsiteId_Key", "SitePages",
                new[] { "WebsiteId", "Key" }, unique: true, filter: "[DeletedAt] IS NULL");
            // Blog post slugs are unique per website, not across all websites, because WebsiteId
            // leads the key.
            migrationBuilder.CreateIndex("IX_SiteBlogPosts_WebsiteId_Slug", "SiteBlogPosts",
                new[] { "WebsiteId", "Slug" }, unique: true, filter: "[DeletedAt] IS NULL");

            // Withings
            migrationBuilder.CreateIndex("IX_WithingsBodyCompositions_UserId_ExternalId", "WithingsBodyCompositions",
                new[] { "UserId", "ExternalId" }, unique: true, filter: "[DeletedAt] IS NULL");

            // Users nullable NK pair
            migrationBuilder.CreateIndex("IX_Users_AuthSubject", "Users",
                "AuthSubject", unique: true, filter: "[AuthSubject] IS NOT NULL AND [DeletedAt] IS NULL");
            // Email is the last index rebuilt. An active user whose Email is NULL is left out, so
            // any number of users may lack an email. Users that share an email collide only when
            // both are active.
            migrationBuilder.CreateIndex("IX_Users_Email", "Users",
                "Email", unique: true, filter: "[Email] IS NOT NULL AND [DeletedAt] IS NULL");
        }

        /// <summary>
        /// Reverse — drop the filtered indexes, recreate the legacy unfiltered
        /// uniques.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // ── Drop filtered indexes (22) ─────────────────────────────────

            migrationBuilder.DropIndex("IX_Websites_OrganizationId", "Websites");
            // Down drops all twenty-two filtered indexes before recreating any index, so every
            // reused name is free again.
            migrationBuilder.DropIndex("IX_Websites_Slug", "Websites");
            migrationBuilder.DropIndex("IX_SupportTickets_TicketNumber", "SupportTickets");
            migrationBuilder.DropIndex("IX_Subscriptions_OrganizationId", "Subscriptions");
            migrationBuilder.DropIndex("IX_Organizations_Slug", "Organizations");
            // Both Organizations indexes are dropped here, and both are rebuilt further down.
            migrationBuilder.DropIndex("IX_Organizations_StripeConnectAccountId", "Organizations");

            migrationBuilder.DropIndex("IX_StaffScheduleExceptions_StaffUserId_Date", "StaffScheduleExceptions");
            migrationBuilder.DropIndex("IX_ServiceStaffEligibilities_BookableServiceId_StaffUserId", "ServiceStaffEligibilities");
            migrationBuilder.DropIndex("IX_AppleActivitySummaries_UserId_ActivityDate", "AppleActivitySummaries");
            // Dropping the filtered index always succeeds. The rebuild of this index further down
            // is the step that can fail.
            migrationBuilder.DropIndex("IX_BloodPressureReadings_UserId_ExternalId", "BloodPressureReadings");
            migrationBuilder.DropIndex("IX_CycleEntries_UserId_ExternalId", "CycleEntries");
            migrationBuilder.DropIndex("IX_ElectrocardiogramReadings_UserId_ExternalId", "ElectrocardiogramReadings");
            migrationBuilder.DropIndex("IX_GlucoseReadings_UserId_MeasuredAt_Source", "GlucoseReadings");
            migrationBuilder.DropIndex("IX_HealthActivitySessions_UserId_ExternalId", "HealthActivitySessions");
            migrationBuilder.DropIndex("IX_HealthMetricHours_UserId_Type_HourStartUtc_Source", "HealthMetricHours");
            migrationBuilder.DropIndex("IX_IntegrationConnections_UserId_Provider", "IntegrationConnections");
            migrationBuilder.DropIndex("IX_NutritionEntries_UserId_ExternalId", "NutritionEntries");
            migrationBuilder.DropIndex("IX_SitePages_WebsiteId_Key", "SitePages");
            migrationBuilder.DropIndex("IX_SiteBlogPosts_WebsiteId_Slug", "SiteBlogPosts");
            migrationBuilder.DropIndex("IX_WithingsBodyCompositions_UserId_ExternalId", "WithingsBodyCompositions");

            // Users returns to the state at the start of Up's drop phase: no uniqueness on
            // AuthSubject or Email until the final two creates.
            migrationBuilder.DropIndex("IX_Users_AuthSubject", "Users");
            migrationBuilder.DropIndex("IX_Users_Email", "Users");

            // ── Recreate unfiltered (pre-migration shape) ──────────────────

            // Single-column natural keys
            migrationBuilder.CreateIndex("IX_Websites_OrganizationId", "Websites",
                "OrganizationId", unique: true);
            // Unfiltered uniques cover soft-deleted rows too. If data written after Up holds a
            // deleted row and an active row with the same Slug, this create fails on the duplicate
            // key.
            migrationBuilder.CreateIndex("IX_Websites_Slug", "Websites",
                "Slug", unique: true);
            migrationBuilder.CreateIndex("IX_SupportTickets_TicketNumber", "SupportTickets",
                "TicketNumber", unique: true);
            migrationBuilder.CreateIndex("IX_Subscriptions_OrganizationId", "Subscriptions",
                "OrganizationId", unique: true);
            migrationBuilder.CreateIndex("IX_Organizations_Slug", "Organizations",
                "Slug", unique: true);
            // This index is not rebuilt fully unfiltered. It keeps its NOT NULL test, so rows with
            // a NULL account id stay out of the index.
            migrationBuilder.CreateIndex("IX_Organizations_StripeConnectAccountId", "Organizations",
                "StripeConnectAccountId", unique: true, filter: "[StripeConnectAccountId] IS NOT NULL");

            // Composite-key NK indexes
            migrationBuilder.CreateIndex("IX_StaffScheduleExceptions_StaffUserId_Date", "StaffScheduleExceptions",
                new[] { "StaffUserId", "Date" }, unique: true);
            migrationBuilder.CreateIndex("IX_ServiceStaffEligibilities_BookableServiceId_StaffUserId",
                "ServiceStaffEligibilities",
                new[] { "BookableServiceId", "StaffUserId" }, unique: true);
            migrationBuilder.CreateIndex("IX_AppleActivitySummaries_UserId_ActivityDate", "AppleActivitySummaries",
                new[] { "UserId", "ActivityDate" }, unique: true);
            // Example: a soft-deleted row and an active row that both have UserId 7 and the same
            // ExternalId are allowed under Up's filter. Recreating this unfiltered index over them
            // fails, and Down stops partway through.
            migrationBuilder.CreateIndex("IX_BloodPressureReadings_UserId_ExternalId", "BloodPressureReadings",
                new[] { "UserId", "ExternalId" }, unique: true);
            migrationBuilder.CreateIndex("IX_CycleEntries_UserId_ExternalId", "CycleEntries",
                new[] { "UserId", "ExternalId" }, unique: true);
            migrationBuilder.CreateIndex("IX_ElectrocardiogramReadings_UserId_ExternalId", "ElectrocardiogramReadings",
                new[] { "UserId", "ExternalId" }, unique: true);
            migrationBuilder.CreateIndex("IX_GlucoseReadings_UserId_MeasuredAt_Source", "GlucoseReadings",
                new[] { "UserId", "MeasuredAt", "Source" }, unique: true);
            migrationBuilder.CreateIndex("IX_HealthActivitySessions_UserId_ExternalId", "HealthActivitySessions",
                new[] { "UserId", "ExternalId" }, unique: true);
            // The same four-column order as in Up, now with no filter. Soft-deleted rows count
            // toward uniqueness again.
            migrationBuilder.CreateIndex("IX_HealthMetricHours_UserId_Type_HourStartUtc_Source", "HealthMetricHours",
                new[] { "UserId", "Type", "HourStartUtc", "Source" }, unique: true);
            migrationBuilder.CreateIndex("IX_IntegrationConnections_UserId_Provider", "IntegrationConnections",
                new[] { "UserId", "Provider" }, unique: true);
            migrationBuilder.CreateIndex("IX_NutritionEntries_UserId_ExternalId", "NutritionEntries",
                new[] { "UserId", "ExternalId" }, unique: true);
            migrationBuilder.CreateIndex("IX_SitePages_WebsiteId_Key", "SitePages",
                new[] { "WebsiteId", "Key" }, unique: true);
            migrationBuilder.CreateIndex("IX_SiteBlogPosts_WebsiteId_Slug", "SiteBlogPosts",
                new[] { "WebsiteId", "Slug" }, unique: true);
            // This is the last composite index restored. Any soft-deleted duplicate created while
            // the filtered index was in place blocks it the same way.
            migrationBuilder.CreateIndex("IX_WithingsBodyCompositions_UserId_ExternalId",
                "WithingsBodyCompositions",
                new[] { "UserId", "ExternalId" }, unique: true);

            // Users nullable NK pair
            migrationBuilder.CreateIndex("IX_Users_AuthSubject", "Users",
                "AuthSubject", unique: true, filter: "[AuthSubject] IS NOT NULL");
            // As with AuthSubject, only the NOT NULL filter is restored. Rows with a NULL Email
            // stay out of the index, and soft-deleted emails count as taken again.
            migrationBuilder.CreateIndex("IX_Users_Email", "Users",
                "Email", unique: true, filter: "[Email] IS NOT NULL");
        }
    }
}
