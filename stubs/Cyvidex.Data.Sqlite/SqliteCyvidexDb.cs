// Stand-in for SQL Server, which does not run on this machine. Production keeps UseSqlServer and its retry strategy;
// tests and examples hand the same CyvidexDbContext to SQLite, with the SQLite-only mappings SQLite needs to run the
// model's queries (DateTimeOffset and decimal comparisons, database-made row versions). The model is not changed.
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Microsoft.Extensions.DependencyInjection;
using Cyvidex.Data.Interceptors;

namespace Cyvidex.Data.Sqlite;

public static class SqliteCyvidexDb
{
    /// <summary>Registers <see cref="CyvidexDbContext"/> on the given (open) SQLite connection, with the auditing
    /// interceptor that <c>AddCyvidexDataServices</c> registers, as the API host does for SQL Server.</summary>
    public static IServiceCollection AddCyvidexSqlite(this IServiceCollection services, SqliteConnection connection)
        => services.AddDbContext<CyvidexDbContext>((sp, options) => options
            .UseSqlite(connection)
            .ReplaceService<IModelCustomizer, SqliteModelCustomizer>()
            .AddInterceptors(sp.GetRequiredService<AuditingInterceptor>()));

    private sealed class SqliteModelCustomizer(ModelCustomizerDependencies dependencies) : RelationalModelCustomizer(dependencies)
    {
        public override void Customize(ModelBuilder modelBuilder, DbContext context)
        {
            base.Customize(modelBuilder, context);
            foreach (var property in modelBuilder.Model.GetEntityTypes().SelectMany(t => t.GetProperties()))
            {
                var type = Nullable.GetUnderlyingType(property.ClrType) ?? property.ClrType;
                if (type == typeof(DateTimeOffset))
                {
                    property.SetValueConverter(new DateTimeOffsetToBinaryConverter());
                }
                else if (type == typeof(decimal))
                {
                    property.SetProviderClrType(typeof(double));
                }
                else if (type == typeof(byte[]) && property.IsConcurrencyToken)
                {
                    property.SetDefaultValueSql("randomblob(8)");
                }
            }
        }
    }
}
