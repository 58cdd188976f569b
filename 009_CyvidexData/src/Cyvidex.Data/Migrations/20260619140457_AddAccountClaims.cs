using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Cyvidex.Data;

#nullable disable

namespace Cyvidex.Data.Migrations
{
    [DbContext(typeof(CyvidexDbContext))]
    [Migration("20260619140457_AddAccountClaims")]
    /// <inheritdoc />
    public partial class AddAccountClaims : Migration
    {
    }
}
