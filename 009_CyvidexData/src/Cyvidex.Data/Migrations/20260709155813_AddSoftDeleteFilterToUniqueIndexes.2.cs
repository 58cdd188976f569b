#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Cyvidex.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(CyvidexDbContext))]
    [Migration("20260709155813_AddSoftDeleteFilterToUniqueIndexes")]
    public partial class AddSoftDeleteFilterToUniqueIndexes : Migration
    {
    }
}
