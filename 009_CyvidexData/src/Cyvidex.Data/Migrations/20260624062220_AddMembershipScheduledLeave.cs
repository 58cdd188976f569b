/*
 * Adds a nullable LeftOnUtc timestamp column to UserWorkspaceMemberships, and removes it again on
 * rollback.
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
            // Nullable, so existing membership rows need no value when the column is added.
            migrationBuilder.AddColumn<DateTime>(
                name: "LeftOnUtc",
                table: "UserWorkspaceMemberships",
                type: "datetime2",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards any LeftOnUtc values already stored, so rolling back
            // loses that data.
            migrationBuilder.DropColumn(
                name: "LeftOnUtc",
                table: "UserWorkspaceMemberships");
        }
    }
}
