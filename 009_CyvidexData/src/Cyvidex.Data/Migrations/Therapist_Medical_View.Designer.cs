using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Cyvidex.Data;

#nullable disable

#pragma warning disable CS8981, IDE1006

namespace Cyvidex.Data.Migrations
{
    public partial class Therapist_Medical_View
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "MedicalNotes");

            migrationBuilder.DropTable(
                name: "PatientProfiles");

            migrationBuilder.DropTable(
                name: "TreatmentPlanSessions");

            migrationBuilder.DropTable(
                name: "TreatmentPlans");
        }
    }
}
