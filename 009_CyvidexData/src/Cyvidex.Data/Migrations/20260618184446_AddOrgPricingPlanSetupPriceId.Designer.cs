using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Cyvidex.Data;

#nullable disable

namespace Cyvidex.Data.Migrations
{
    [DbContext(typeof(CyvidexDbContext))]
    [Migration("20260618184446_AddOrgPricingPlanSetupPriceId")]
    public partial class AddOrgPricingPlanSetupPriceId : Migration
    {
    }
}
