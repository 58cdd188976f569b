#nullable disable

using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Cyvidex.Data;

namespace Cyvidex.Data.Migrations;

[DbContext(typeof(CyvidexDbContext))]
[Migration("20260718122859_BackfillDeveloperOnboardedAt")]
public partial class BackfillDeveloperOnboardedAt : Migration
{
    /// <summary>
    /// Runs once, when this migration is applied; the SQL text is kept in
    /// DeveloperOnboardedAtBackfill.
    /// </summary>
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // Backfill data only; the schema is unchanged by this migration.
        migrationBuilder.Sql(DeveloperOnboardedAtBackfill.Sql);
    }

    /// <summary>
    /// Rolling back past here keeps backfilled values, and reapplying runs the backfill SQL again.
    /// </summary>
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Data-only migration. Once backfilled there is no safe, mechanical
        // way to revert individual rows without losing the deliberate
        // "one-time backfill" intent, so we make this migration a no-op on
        // down.
    }
}
