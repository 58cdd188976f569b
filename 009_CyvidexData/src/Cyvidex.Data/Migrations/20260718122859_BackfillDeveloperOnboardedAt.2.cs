using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Cyvidex.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(CyvidexDbContext))]
    [Migration("20260718122859_BackfillDeveloperOnboardedAt")]
    public partial class BackfillDeveloperOnboardedAt : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Existing users already have their data in place, so treat it as complete.
            migrationBuilder.Sql("UPDATE [AspNetUsers] SET [OnboardedAt] = SYSUTCDATETIME() WHERE [OnboardedAt] IS NULL;");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Data migration: nothing to revert, and clearing it would mark users incomplete again.
        }
    }
}
