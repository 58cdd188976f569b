/*
 * Adds a unique index on OrganizationMemberInvoices.StripeInvoiceId on upgrade and drops it on
 * rollback.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Cyvidex.Data.Migrations
{
    [DbContext(typeof(CyvidexDbContext))]
    [Migration("20260619113659_AddOrgMemberInvoiceStripeIdIndex")]
    public partial class AddOrgMemberInvoiceStripeIdIndex : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The filter leaves out rows with NULL, so many invoices may lack this id while each
            // non-null id stays unique; creation fails if existing rows already share one.
            migrationBuilder.CreateIndex(
                name: "IX_OrganizationMemberInvoices_StripeInvoiceId",
                table: "OrganizationMemberInvoices",
                column: "StripeInvoiceId",
                unique: true,
                filter: "[StripeInvoiceId] IS NOT NULL");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Removes only the index; table data is untouched.
            migrationBuilder.DropIndex(
                name: "IX_OrganizationMemberInvoices_StripeInvoiceId",
                table: "OrganizationMemberInvoices");
        }
    }
}
