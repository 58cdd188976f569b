/*
 * Checks the data model and resilience helpers. The SQLite schema must hold a table for every
 * DbSet on the context, and every registered data service must resolve in a scope. The SQL retry
 * strategy and failure diagnostics must classify SqlClient errors correctly. Because SqlException
 * and SqlError have no public constructors, MakeSqlException builds them through reflection with
 * chosen error numbers and inner exceptions.
 */
using System.ComponentModel;
using System.Reflection;
using Cyvidex.Data;
using Cyvidex.Data.Resilience;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.Extensions.DependencyInjection;

namespace Cyvidex.Tests;

public class DataTests
{
    [Fact]
    public void The_model_builds_and_a_database_is_created_with_every_table()
    {
        using var data = new DataFixture();
        var connection = data.Db.Database.GetDbConnection();
        using var command = connection.CreateCommand();
        // sqlite_master lists every table that schema creation made.
        command.CommandText = "SELECT name FROM sqlite_master WHERE type = 'table'";
        var tables = new HashSet<string>();
        using (var reader = command.ExecuteReader())
        {
            while (reader.Read()) tables.Add(reader.GetString(0));
        }

        var sets = typeof(CyvidexDbContext).GetProperties().Where(p => p.PropertyType.IsGenericType
            && p.PropertyType.GetGenericTypeDefinition() == typeof(DbSet<>)).ToList();
        // The count pins the number of DbSet properties, so adding or removing an entity set means
        // updating it here.
        Assert.Equal(125, sets.Count);
        // Each entity's mapped table name, not the property name, must appear among the created
        // tables.
        Assert.All(sets, s => Assert.Contains(data.Db.Model.FindEntityType(s.PropertyType.GetGenericArguments()[0])!.GetTableName()!, tables));
        var users = data.Db.Model.FindEntityType(typeof(Cyvidex.Domain.Entities.User))!;
        // The email index filter leaves out rows without an email and soft-deleted rows.
        Assert.Equal("[Email] IS NOT NULL AND [DeletedAt] IS NULL", users.GetIndexes().Single(i => i.GetDatabaseName() == "IX_Users_Email").GetFilter());
    }

    [Fact]
    public void Every_registered_data_service_resolves_in_a_request_scope()
    {
        using var data = new DataFixture();
        // A fresh collection lists exactly what AddCyvidexDataServices registers. Open generic
        // registrations are skipped because they cannot be resolved without type arguments.
        var registered = new ServiceCollection().AddCyvidexDataServices()
            .Where(d => !d.ServiceType.IsGenericTypeDefinition).Select(d => d.ServiceType).Distinct().ToList();

        Assert.All(registered, type => Assert.NotNull(data.Scope.ServiceProvider.GetRequiredService(type)));
        Assert.Contains(typeof(Cyvidex.Domain.Requests.IUserDataWiper), registered);
    }

    [Fact]
    public void Retry_strategy_retries_a_connect_timeout_and_diagnostics_find_the_sql_error()
    {
        // Number 258 with an inner Win32Exception whose code is also 258 counts as a connect
        // timeout. The same number with another inner code, another number with no inner
        // exception, or a plain TimeoutException do not.
        var connectTimeout = MakeSqlException(258, new Win32Exception(258));
        Assert.True(CyvidexSqlRetryingExecutionStrategy.IsConnectTimeout(connectTimeout));
        Assert.False(CyvidexSqlRetryingExecutionStrategy.IsConnectTimeout(MakeSqlException(258, new Win32Exception(5))));
        Assert.False(CyvidexSqlRetryingExecutionStrategy.IsConnectTimeout(MakeSqlException(2627, null)));
        Assert.False(CyvidexSqlRetryingExecutionStrategy.IsConnectTimeout(new TimeoutException()));

        // Describe finds the SqlException through the retry and update wrappers and reports its
        // number with true. An exception chain without one gives null and false.
        var wrapped = new RetryLimitExceededException("gave up", new DbUpdateException("save", MakeSqlException(1205, null)));
        Assert.Equal((1205, true), SqlFailureDiagnostics.Describe(wrapped));
        Assert.Equal((null, false), SqlFailureDiagnostics.Describe(new InvalidOperationException()));
    }

    /// <summary>SqlException has no public constructor; build one the way SqlClient does.</summary>
    private static SqlException MakeSqlException(int number, Exception? inner)
    {
        const BindingFlags Any = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;
        // The default for a parameter type: a zeroed struct for value types, or null otherwise.
        object? Default(Type t) => t.IsValueType ? Activator.CreateInstance(t) : null;

        // Takes the constructor with the most parameters, puts the error number first, a
        // placeholder string in every string slot and defaults everywhere else.
        var errorCtor = typeof(SqlError).GetConstructors(Any).OrderByDescending(c => c.GetParameters().Length).First();
        var args = errorCtor.GetParameters().Select(p => p.Position == 0 ? number : p.ParameterType == typeof(string) ? "x" : Default(p.ParameterType)).ToArray();
        var error = errorCtor.Invoke(args);
        var errors = (SqlErrorCollection)Activator.CreateInstance(typeof(SqlErrorCollection), nonPublic: true)!;
        // Add is not public, so it is invoked by reflection.
        typeof(SqlErrorCollection).GetMethod("Add", Any)!.Invoke(errors, [error]);

        // The widest CreateException overload receives the error collection, a version string, the
        // inner exception and defaults for the rest.
        var create = typeof(SqlException).GetMethods(Any).Where(m => m.Name == "CreateException")
            .OrderByDescending(m => m.GetParameters().Length).First();
        var createArgs = create.GetParameters().Select(p => p.ParameterType == typeof(SqlErrorCollection) ? errors
            : p.ParameterType == typeof(string) ? "16.0" : p.ParameterType == typeof(Exception) ? inner : Default(p.ParameterType)).ToArray();
        return (SqlException)create.Invoke(null, createArgs)!;
    }
}
