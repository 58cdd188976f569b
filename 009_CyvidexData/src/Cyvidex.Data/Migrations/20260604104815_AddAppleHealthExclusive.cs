using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Cyvidex.Data.Migrations
{
    /// <summary>
    /// Adds the two exclusive-source Apple Health tables: the per-day activity rings and the
    /// electrocardiogram strips.
    /// </summary>
    public partial class AddAppleHealthExclusive : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back drops both tables with every stored row; nothing here copies the data
            // elsewhere first.
            migrationBuilder.DropTable(name: "AppleActivitySummaries");
            migrationBuilder.DropTable(name: "ElectrocardiogramReadings");
        }
    }
}
