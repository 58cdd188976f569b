using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Cyvidex.Data.Migrations
{
    /// <inheritdoc />
    public partial class AddWebsitePageViews : Migration
    {
    }
}
