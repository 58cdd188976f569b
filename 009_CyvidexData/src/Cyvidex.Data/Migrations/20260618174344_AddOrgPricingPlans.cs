/*
 * Reverts an EF Core schema migration by dropping the payment settings, plan fees and pricing
 * plans tables, in that order.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Cyvidex.Data.Migrations
{
    public partial class AddOrgPricingPlans : Migration
    {
        /// <summary>
        /// Runs when the database is rolled back past this migration.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(name: "OrgPaymentSettings");
            migrationBuilder.DropTable(name: "OrgPricingPlanFees");
            migrationBuilder.DropTable(name: "OrgPricingPlans");
        }
    }
}
