/*
 * Declares an Entity Framework Core migration bound to CyvidexDbContext; its attributes let the
 * migrations tooling find it and order it by identifier.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Cyvidex.Data.Migrations
{
    [DbContext(typeof(CyvidexDbContext))]
    [Migration("20260619082255_AddOrgMemberSubscriptions")]
    public partial class AddOrgMemberSubscriptions : Migration
    {
        /// <summary>
        /// EF Core creates migrations through a parameterless constructor; this one does no setup.
        /// </summary>
        public AddOrgMemberSubscriptions()
        {
        }
    }
}
