using Microsoft.EntityFrameworkCore.Migrations;

namespace Cyvidex.Data.Migrations
{
    /// <inheritdoc />
    public partial class AddConnectorCurrentConnectionId : Migration
    {
    }
}
