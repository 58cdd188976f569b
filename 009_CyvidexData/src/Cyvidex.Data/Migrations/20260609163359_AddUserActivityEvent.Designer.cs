using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Cyvidex.Data;

#nullable disable

namespace Cyvidex.Data.Migrations
{
    [DbContext(typeof(CyvidexDbContext))]
    [Migration("20260609163359_AddUserActivityEvent")]
    public partial class AddUserActivityEvent : Migration
    {
    }
}
