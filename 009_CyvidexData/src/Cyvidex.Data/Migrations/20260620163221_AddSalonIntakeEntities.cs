/*
 * Reverses the salon intake schema by dropping twelve tables, a consent, intake profile, preferred
 * practitioner or stylist, and service interest table for each of the beauty, hair and spa areas.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Cyvidex.Data.Migrations;

/// <inheritdoc />
public partial class AddSalonIntakeEntities : Migration
{
    /// <inheritdoc />
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Each DropTable removes the table together with every row it holds, so rolling back this
        // migration loses all stored beauty intake data.
        migrationBuilder.DropTable(
            name: "BeautyConsents");

        migrationBuilder.DropTable(
            name: "BeautyIntakeProfiles");

        migrationBuilder.DropTable(
            name: "BeautyPreferredPractitioners");

        migrationBuilder.DropTable(
            name: "BeautyServiceInterests");

        // Hair tables use stylists where the other two areas use practitioners.
        migrationBuilder.DropTable(
            name: "HairConsents");

        migrationBuilder.DropTable(
            name: "HairIntakeProfiles");

        migrationBuilder.DropTable(
            name: "HairPreferredStylists");

        migrationBuilder.DropTable(
            name: "HairServiceInterests");

        // Spa tables are dropped last, finishing the rollback.
        migrationBuilder.DropTable(
            name: "SpaConsents");

        migrationBuilder.DropTable(
            name: "SpaIntakeProfiles");

        migrationBuilder.DropTable(
            name: "SpaPreferredPractitioners");

        migrationBuilder.DropTable(
            name: "SpaServiceInterests");
    }
}
