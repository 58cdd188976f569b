/*
 * Builds a dependency injection container with logging, in-memory configuration, the data services
 * and SQLite bound to a single open in-memory connection, then creates the schema. Tests get
 * services from one long-lived scope, or read through FreshDb in a new scope. The connection stays
 * open for the fixture's whole life because an in-memory SQLite database exists only while a
 * connection to it is open.
 */
using Cyvidex.Data;
using Cyvidex.Data.Sqlite;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Cyvidex.Tests;

/// <summary>The services the absent API host would register, on a fresh in-memory SQLite database.</summary>
public sealed class DataFixture : IDisposable
{
    private readonly SqliteConnection _connection = new("DataSource=:memory:");

    public DataFixture(Dictionary<string, string?>? settings = null, Action<IServiceCollection>? more = null)
    {
        _connection.Open();
        var services = new ServiceCollection()
            .AddLogging()
            .AddSingleton<IConfiguration>(new ConfigurationBuilder().AddInMemoryCollection(settings ?? []).Build())
            .AddCyvidexDataServices()
            .AddCyvidexSqlite(_connection);
        more?.Invoke(services);
        // ValidateOnBuild checks every registration's dependencies when the provider is built.
        // ValidateScopes rejects scoped services resolved from the root provider.
        Services = services.BuildServiceProvider(new ServiceProviderOptions { ValidateScopes = true, ValidateOnBuild = true });
        Scope = Services.CreateScope();
        Db.Database.EnsureCreated();
    }

    public ServiceProvider Services { get; }
    public IServiceScope Scope { get; }
    public CyvidexDbContext Db => Scope.ServiceProvider.GetRequiredService<CyvidexDbContext>();
    public T Get<T>() where T : notnull => Scope.ServiceProvider.GetRequiredService<T>();

    /// <summary>A second request scope on the same database, to read what the first one saved.</summary>
    public CyvidexDbContext FreshDb() => Services.CreateScope().ServiceProvider.GetRequiredService<CyvidexDbContext>();

    public void Dispose()
    {
        Scope.Dispose();
        Services.Dispose();
        _connection.Dispose();
    }
}
