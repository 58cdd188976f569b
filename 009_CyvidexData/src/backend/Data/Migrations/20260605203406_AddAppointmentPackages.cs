namespace Cyvidex.Data.Migrations
{
    using Microsoft.EntityFrameworkCore.Infrastructure;
    using Microsoft.EntityFrameworkCore.Migrations;
    using global::System;

    [DbContext(typeof(CyvidexDbContext))]
    [Migration("20260605203406_AddAppointmentPackages")]
    public partial class AddAppointmentPackages : Migration
    {
    }
}
