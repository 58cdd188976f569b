using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Design;

namespace Cyvidex.Data;

/// <summary>
/// Used only by <c>dotnet ef</c> (and VS migration tooling) to construct
/// <see cref="CyvidexDbContext"/> without booting the api host (which would need
/// config secrets). The connection string here is a dummy — migrations only call
/// the schema API and never connect.
/// </summary>
public sealed class DesignTimeCyvidexDbContextFactory : IDesignTimeDbContextFactory<CyvidexDbContext>
{
    public CyvidexDbContext CreateDbContext(string[] args)
    {
        // Tooling arguments are ignored. Migrations are generated for the provider chosen here, so
        // switching it changes the SQL that every later migration targets.
        var optionsBuilder = new DbContextOptionsBuilder<CyvidexDbContext>();
        optionsBuilder.UseSqlServer("Server=(local);Database=cyvidex_design_time;Trusted_Connection=True;TrustServerCertificate=True");
        return new CyvidexDbContext(optionsBuilder.Options);
    }
}
