using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Cyvidex.Data.Migrations
{
    [DbContext(typeof(CyvidexDbContext))]
    [Migration("20260622103714_AddOrgPricingPlanIncludedItems")]
    public partial class AddOrgPricingPlanIncludedItems : Migration
    {
    }
}
