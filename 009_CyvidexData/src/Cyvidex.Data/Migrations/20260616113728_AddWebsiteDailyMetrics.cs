using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Cyvidex.Data;

#nullable disable

namespace Cyvidex.Data.Migrations;

[DbContext(typeof(CyvidexDbContext))]
[Migration("20260616113728_AddWebsiteDailyMetrics")]
public partial class AddWebsiteDailyMetrics : Migration
{
}
