using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Cyvidex.Data.Migrations;

public partial class AddAppleHealthExclusive : Migration { }
