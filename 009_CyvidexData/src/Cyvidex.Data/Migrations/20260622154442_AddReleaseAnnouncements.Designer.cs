using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Cyvidex.Data;
#nullable disable
namespace Cyvidex.Data.Migrations
{
    public partial class AddReleaseAnnouncements : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "ReleaseAnnouncementLogs");

            migrationBuilder.DropTable(
                name: "ReleaseAnnouncementRecipients");

        }
    }
}
