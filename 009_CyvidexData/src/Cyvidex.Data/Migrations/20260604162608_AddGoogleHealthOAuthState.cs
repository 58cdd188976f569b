/*
 * Registers a migration for CyvidexDbContext, whose Migration ID sets its place in the apply order
 * and is the entry recorded once applied.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using CyvidexDbContext = Cyvidex.Data.CyvidexDbContext;

namespace Cyvidex.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(CyvidexDbContext))]
    [Migration("20260604162608_AddGoogleHealthOAuthState")]
    public partial class AddGoogleHealthOAuthState : Migration
    {
        /// <summary>
        /// EF Core creates migrations through a public parameterless constructor like this one.
        /// </summary>
        public AddGoogleHealthOAuthState()
        {
        }

        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {

        }

    }
}
