namespace Cyvidex.Data.Migrations;

using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

[DbContext(typeof(CyvidexDbContext))]
[Migration("20260614143631_AddE2eTestDataFlag")]
public partial class AddE2eTestDataFlag : Migration { }
