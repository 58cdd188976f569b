using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Cyvidex.Data.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(CyvidexDbContext))]
    [Migration("20260609195213_AddUserActivityEventOccurredAtUtc")]
    public partial class AddUserActivityEventOccurredAtUtc : Migration
    {
    }
}
