/*
 * Declares an Entity Framework Core migration class, left partial for other parts.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Cyvidex.Data.Migrations
{
    public partial class Medication_Plan : Migration
    {
        /// <summary>
        /// Parameterless constructor, which EF Core needs to instantiate migrations.
        /// </summary>
        public Medication_Plan()
        {
        }
    }
}
