using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Cyvidex.Data.Migrations;

[DbContext(typeof(CyvidexDbContext))]
[Migration("20260630123830_AddConnectorVersionAndUpdateState")]
public partial class AddConnectorVersionAndUpdateState : Migration
{
}
