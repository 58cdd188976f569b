using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Cyvidex.Data;

namespace Cyvidex.Data.Migrations;

public partial class AddFeatureFlags : Migration
{
}
