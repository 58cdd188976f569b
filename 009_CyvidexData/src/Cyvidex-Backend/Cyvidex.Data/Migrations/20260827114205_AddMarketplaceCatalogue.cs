/*
 * Undoes the marketplace catalogue migration by dropping its price and product tables.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Cyvidex.Data;

#nullable disable

namespace Cyvidex.Data.Migrations
{
    /// <inheritdoc />
    public partial class AddMarketplaceCatalogue : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)   
        {
            // Prices are dropped before products, so a foreign key from prices to products, if one
            // exists, cannot block the second drop.
            migrationBuilder.DropTable("MarketplaceProductPrices");
            migrationBuilder.DropTable("MarketplaceProducts");
           
        }
    }
}
