using Microsoft.EntityFrameworkCore.Migrations;

#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace Cyvidex.Data.Migrations
{
    /// <inheritdoc />
    public partial class Wellness_Catalogue : Migration
    {
    }
}
