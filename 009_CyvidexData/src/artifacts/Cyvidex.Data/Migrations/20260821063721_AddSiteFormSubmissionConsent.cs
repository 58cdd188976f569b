using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Cyvidex.Data.Migrations
{
    public partial class AddSiteFormSubmissionConsent : Migration
    {
    }
}
