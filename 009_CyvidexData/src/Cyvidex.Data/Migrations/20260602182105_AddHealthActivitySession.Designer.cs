using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Cyvidex.Data;

#nullable disable

namespace Cyvidex.Data.Migrations;

public partial class AddHealthActivitySession : Migration
{
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        migrationBuilder.DropTable("HealthActivitySegments");

        migrationBuilder.DropTable("HealthActivitySessions");
    }
}
