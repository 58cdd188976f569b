using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Cyvidex.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(CyvidexDbContext))]
    [Migration("20260605074936_AddHelpContent")]
    public partial class AddHelpContent : Migration
    {
    }
}
