/*
 * Adds two nullable timestamp columns, LeaveEffectiveAt and LeaveScheduledAt, to the
 * OrganizationMemberships table; Up creates them and Down drops both again.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Cyvidex.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(CyvidexDbContext))]
    [Migration("20260624062220_AddMembershipScheduledLeave")]
    public partial class AddMembershipScheduledLeave : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing membership rows need no default and simply hold null after the
            // migration.
            migrationBuilder.AddColumn<DateTimeOffset>(
                name: "LeaveEffectiveAt",
                table: "OrganizationMemberships",
                type: "datetimeoffset",
                nullable: true);

            // Same type and nullability as the first column, so the two columns can be set
            // independently.
            migrationBuilder.AddColumn<DateTimeOffset>(
                name: "LeaveScheduledAt",
                table: "OrganizationMemberships",
                type: "datetimeoffset",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the columns also discards any values already stored in them.
            migrationBuilder.DropColumn(
                name: "LeaveEffectiveAt",
                table: "OrganizationMemberships");

            migrationBuilder.DropColumn(
                name: "LeaveScheduledAt",
                table: "OrganizationMemberships");
        }
    }
}
