namespace Cyvidex.Data.Migrations
{
    public partial class AddUserPersonalDetails : Microsoft.EntityFrameworkCore.Migrations.Migration
    {

    }
}
