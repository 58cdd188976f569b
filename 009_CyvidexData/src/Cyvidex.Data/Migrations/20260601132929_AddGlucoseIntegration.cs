namespace Cyvidex.Data.Migrations;

using Microsoft.EntityFrameworkCore.Migrations;

public partial class AddGlucoseIntegration : Migration {}
