using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Cyvidex.Data.Migrations;

[DbContext(typeof(CyvidexDbContext))]
[Migration("20260619175049_AddMembershipOnboardedAt")]
public partial class AddMembershipOnboardedAt : Migration
{
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // Nullable so existing rows can take the column without a default; the backfill below
        // needs the column to exist first.
        migrationBuilder.AddColumn<DateTimeOffset>(
            name: "OnboardedAt",
            table: "OrganizationMemberships",
            type: "datetimeoffset",
            nullable: true);

        // Every membership persisted before this feature represents a user who was
        // already a member. Treat them as onboarded at the point they joined so we
        // never bounce an existing user through the onboarding flow on next login.
        migrationBuilder.Sql("UPDATE OrganizationMemberships SET OnboardedAt = JoinedAt WHERE OnboardedAt IS NULL;");
    }

    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Dropping discards recorded onboarding times; reapplying Up restores them only as
        // JoinedAt.
        migrationBuilder.DropColumn(
            name: "OnboardedAt",
            table: "OrganizationMemberships");
    }
}
