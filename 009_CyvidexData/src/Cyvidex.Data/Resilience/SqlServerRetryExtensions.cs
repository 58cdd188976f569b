using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Storage;

namespace Cyvidex.Data.Resilience;

/// <summary>
/// SQL Server transient and connection timeout retry policy.
/// </summary>
public static class SqlServerRetryExtensions
{
    /// <summary>
    /// Use on <see cref="SqlServerDbContextOptionsBuilder"/> — never combine with
    /// explicit user transactions on the same <see cref="Microsoft.EntityFrameworkCore.DbContext"/>.
    /// </summary>
    public static SqlServerDbContextOptionsBuilder UseCyvidexRetryingExecutionStrategy(
        this SqlServerDbContextOptionsBuilder builder)
    {
        // A new strategy is built from each context's dependencies; retry count and delay are the
        // base constructor's defaults.
        return builder.ExecutionStrategy(deps => new CyvidexSqlRetryingExecutionStrategy(deps));
    }
}
