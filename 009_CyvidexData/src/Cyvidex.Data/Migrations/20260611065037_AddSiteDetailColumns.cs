/*
 * Adds seven columns to the SiteCourses and SiteBlogPosts tables when the migration is applied.
 * Down drops the same seven columns when it is rolled back.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Cyvidex.Data;

#nullable disable

namespace Cyvidex.Data.Migrations
{
    [DbContext(typeof(CyvidexDbContext))]
    [Migration("20260611065037_AddSiteDetailColumns")]
    public partial class AddSiteDetailColumns : Migration
    {
        /// <summary>
        /// Every new text column is nullable, so rows that already exist take null and need no
        /// backfill.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.AddColumn<string>("DetailDescriptions", "SiteCourses", "nvarchar(4000)", maxLength: 4000, nullable: true);
            migrationBuilder.AddColumn<string>("Icon", "SiteCourses", "nvarchar(512)", maxLength: 512, nullable: true);
            // A non-nullable column added to a populated table needs a value for its existing
            // rows, so every current course starts as included in the scheduler.
            migrationBuilder.AddColumn<bool>("IncludeInScheduler", "SiteCourses", "bit", nullable: false, defaultValue: true);
            migrationBuilder.AddColumn<string>("Quote", "SiteCourses", "nvarchar(1024)", maxLength: 1024, nullable: true);

            migrationBuilder.AddColumn<string>("DetailDescriptions", "SiteBlogPosts", "nvarchar(4000)", maxLength: 4000, nullable: true);
            migrationBuilder.AddColumn<string>("Info", "SiteBlogPosts", "nvarchar(1024)", maxLength: 1024, nullable: true);
            migrationBuilder.AddColumn<string>("Quote", "SiteBlogPosts", "nvarchar(1024)", maxLength: 1024, nullable: true);
        }

        /// <summary>
        /// Removes exactly the columns Up created, and any data stored in them is lost.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn("DetailDescriptions", "SiteCourses");
            migrationBuilder.DropColumn("Icon", "SiteCourses");
            migrationBuilder.DropColumn("IncludeInScheduler", "SiteCourses");
            migrationBuilder.DropColumn("Quote", "SiteCourses");

            migrationBuilder.DropColumn("DetailDescriptions", "SiteBlogPosts");
            migrationBuilder.DropColumn("Info", "SiteBlogPosts");
            migrationBuilder.DropColumn("Quote", "SiteBlogPosts");
        }
    }
}
