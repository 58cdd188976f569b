namespace Cyvidex.Data.Migrations {
    using Microsoft.EntityFrameworkCore.Infrastructure;
    using Microsoft.EntityFrameworkCore.Migrations;
    using Cyvidex.Data;

    [DbContext(typeof(CyvidexDbContext))]
    [Migration("20260606212737_AddClubEvents")]
    public partial class AddClubEvents : Migration {
        public AddClubEvents() : base() {}
    }
}
