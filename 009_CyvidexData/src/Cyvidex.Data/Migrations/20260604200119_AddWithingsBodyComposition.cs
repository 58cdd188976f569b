using Microsoft.EntityFrameworkCore.Infrastructure;

namespace Cyvidex.Data.Migrations
{
    [global::Microsoft.EntityFrameworkCore.Infrastructure.DbContext(typeof(CyvidexDbContext))]
    [global::Microsoft.EntityFrameworkCore.Migrations.Migration("20260604200119_AddWithingsBodyComposition")]
    public partial class AddWithingsBodyComposition : global::Microsoft.EntityFrameworkCore.Migrations.Migration
    {
    }
}
